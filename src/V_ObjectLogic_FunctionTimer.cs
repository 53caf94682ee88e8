/*
 * Runs one-off timers from CodeMonkey's FunctionTimer.FunctionTimerObject for a single object.
 * Each object stays in the list until its Update returns true. CreateFunctionTimer adds this logic
 * to the object the first time it is used, so callers need no setup. Timers advance through Update
 * and the active super-logic update; the inactive super-logic update pauses them.
 */
using System;
using System.Collections.Generic;
using CodeMonkey.Utils;
using UnityEngine;
using Object = UnityEngine.Object;

public class V_ObjectLogic_FunctionTimer : V_IObjectActiveLogic {

    private V_Object parentObject;
    private List<FunctionTimer.FunctionTimerObject> functionTimerObjectList;

    public V_ObjectLogic_FunctionTimer(V_Object parentObject) {
        this.parentObject = parentObject;
        functionTimerObjectList = new List<FunctionTimer.FunctionTimerObject>();
    }

    public void Update(float deltaTime) {
        if (functionTimerObjectList.Count > 0) {
            // Not idle
            foreach (FunctionTimer.FunctionTimerObject functionTimerObject in functionTimerObjectList.ToArray()) {
                if (functionTimerObject.Update(deltaTime)) {
                    // Function complete
                    functionTimerObjectList.Remove(functionTimerObject);
                }
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// Timers are frozen while the super logic is inactive.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {

    }

    public void CreateTimer(Action action, float timer) {
        functionTimerObjectList.Add(FunctionTimer.CreateObject(action, timer));
    }
}

public static class V_ObjectLogic_FunctionTimer_Static {

    public static void CreateFunctionTimer(this V_Object parentObject, Action action, float timer) {
        // The logic is created and attached on first use, and later calls reuse it.
        V_ObjectLogic_FunctionTimer logicFunctionTimer = parentObject.GetLogic<V_ObjectLogic_FunctionTimer>();
        if (logicFunctionTimer == null) {
            logicFunctionTimer = new V_ObjectLogic_FunctionTimer(parentObject);
            parentObject.AddActiveLogic(logicFunctionTimer);
        }
        logicFunctionTimer.CreateTimer(action, timer);
    }
}
