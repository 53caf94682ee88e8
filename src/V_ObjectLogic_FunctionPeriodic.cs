/*
 * Runs repeating callbacks for the object that owns this logic. Each CreatePeriodic adds a
 * countdown that fires its action every timer seconds. After each firing the countdown is dropped
 * once its testDestroy returns true. Timers advance only through Update or the active super-logic
 * update. The extension method reaches the logic through GetLogic and does not create it, so the
 * object must already carry one.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class V_ObjectLogic_FunctionPeriodic : V_IObjectActiveLogic {

    private V_Object parentObject;
    private List<FunctionPeriodicObject> functionPeriodicObjectList;


    public V_ObjectLogic_FunctionPeriodic(V_Object parentObject) {
        this.parentObject = parentObject;
        functionPeriodicObjectList = new List<FunctionPeriodicObject>();
    }

    public void Update(float deltaTime) {
        if (functionPeriodicObjectList.Count > 0) {
            // Not idle
            foreach (FunctionPeriodicObject functionPeriodicObject in functionPeriodicObjectList.ToArray()) {
                if (functionPeriodicObject.Update(deltaTime)) {
                    // Function complete
                    functionPeriodicObjectList.Remove(functionPeriodicObject);
                }
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// Timers pause while the super logic is inactive.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {

    }

    public void CreatePeriodic(Action action, float timer, Func<bool> testDestroy) {
        functionPeriodicObjectList.Add(new FunctionPeriodicObject(action, timer, testDestroy));
    }


    /*
     * Represents a single Timer
     * */
    private class FunctionPeriodicObject {

        private float timer;
        private float baseTimer;
        private Action callback;
        private Func<bool> testDestroy;

        public FunctionPeriodicObject(Action callback, float timer, Func<bool> testDestroy) {
            this.callback = callback;
            this.testDestroy = testDestroy;
            this.baseTimer = timer;
            this.timer = baseTimer;
        }

        /*
         * Returns true if complete
         * */
        public bool Update() {
            // This overload uses scaled Time.deltaTime, unlike the list loop, which passes its own
            // value.
            return Update(Time.deltaTime);
        }

        /// <summary>
        /// The leftover time is carried over so the period does not drift. For example, with a base
        /// of 0.5 and a 2 s frame, the timer reaches -1.5, fires, and moves to -1.0, then fires
        /// again on each of the next Updates until it is positive.
        /// </summary>
        public bool Update(float deltaTime) {
            timer -= deltaTime;
            if (timer <= 0) {
                // Trigger the Action
                callback();

                // testDestroy is checked only after the callback, so the callback runs at least
                // once; with a null testDestroy it repeats forever.
                if (testDestroy != null && testDestroy())
                    return true;
                else {
                    timer += baseTimer;
                    return false;
                }
            } else {
                return false;
            }
        }

    }
}

public static class V_ObjectLogic_FunctionPeriodic_Static {

    /// <summary>
    /// Unlike CreateFunctionTimer, this does not add the logic, so the object must already have it.
    /// </summary>
    public static void CreatePeriodic(this V_Object parentObject, Action action, float timer, Func<bool> testDestroy) {
        parentObject.GetLogic<V_ObjectLogic_FunctionPeriodic>().CreatePeriodic(action, timer, testDestroy);
    }

}
