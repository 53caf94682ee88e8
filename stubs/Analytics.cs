// Stand-in for the analytics service: records nothing and reports success.
using System.Collections.Generic;

public static class Analytics {
    public static bool CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
        return true;
    }
}
