/*
 * Stores a replaceable function that builds a guest's inspector text, starting with a fixed
 * "Guest", plus an extension method that swaps in a new function on an object's
 * V_GuestInspectorText logic.
 */
using System;

public class V_GuestInspectorText {

    public Func<string> getGuestInspectorText;

    public V_GuestInspectorText() {
        getGuestInspectorText = delegate () { return "Guest"; };
    }

}


public static class V_GuestInspectorText_Static {
    public static void SetGuestInspectorText(this V_Object vObject, Func<string> getGuestInspectorText) {
        vObject.GetLogic<V_GuestInspectorText>().getGuestInspectorText = getGuestInspectorText;
    }
}
