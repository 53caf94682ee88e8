/*
 * Keeps a static multicast callback and a parallel list of listener names; Broadcast invokes every
 * added callback in order with the trigger and an optional object.
 */
using System.Collections.Generic;

public static class Event_Speaker {

    // Defines a type (a delegate) that will be used for callbacks. 
    public delegate void EventCallback(myNameSpace.Event_Trigger trigger, object obj);

    // Maintains a list of connected callbacks. 
    static EventCallback Callbacks;

    public static List<string> CallbackNameList;

    public static void Broadcast(myNameSpace.Event_Trigger trigger) {
        Broadcast(trigger, null); 
    }

    public static void Broadcast(myNameSpace.Event_Trigger trigger, object obj) { 
        Callbacks(trigger, obj); 
    } 

    public static void Add_Listener(EventCallback callback, string name) { 
        Callbacks += callback;
        CallbackNameList.Add(name);
    }

    public static void Remove_Listener(EventCallback callback, string name) { 
        Callbacks -= callback;
        CallbackNameList.Remove(name);
    }

    /// <summary>
    /// Must run before Add_Listener, since CallbackNameList starts null. Broadcast needs at least
    /// one listener, because invoking a null delegate throws.
    /// </summary>
    public static void Reset_Listeners() { 
        Callbacks = null;
        CallbackNameList = new List<string>();
    }
}
