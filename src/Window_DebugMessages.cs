using UnityEngine;

/// <summary>
/// Debug messages, shown in the log.
/// </summary>
public static class Window_DebugMessages {

    public static void AddMessage(string message) {
        Debug.Log(message);
    }
}
