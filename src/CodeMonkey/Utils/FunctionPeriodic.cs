/*
 * Create builds a GameObject that carries MonoBehaviourHook and points its Update at the
 * instance's private Update. It also records the instance in periodicList, which StopAllFunc
 * searches by name. DestroySelf undoes both steps, and it can be called from outside or runs when
 * testDestroy returns true.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Calls an action every timer seconds until testDestroy returns true after a call, or the
    /// periodic is destroyed. Each lives on its own GameObject, so it stops with its scene.
    /// </summary>
    public class FunctionPeriodic {

        private static List<FunctionPeriodic> periodicList;
        private static GameObject initGameObject;

        private static void InitIfNeeded() {
            // The global object only marks first use in the current scene. Once a scene load
            // destroys it, it compares equal to null and the list is rebuilt, dropping instances
            // whose objects went with that scene.
            if (initGameObject == null) {
                initGameObject = new GameObject("FunctionPeriodic_Global");
                periodicList = new List<FunctionPeriodic>();
            }
        }

        public static FunctionPeriodic Create(Action action, float timer, string functionName = null) {
            return Create(action, null, timer, functionName);
        }

        public static FunctionPeriodic Create(Action action, Func<bool> testDestroy, float timer, string functionName = null, bool useUnscaledDeltaTime = false, bool triggerImmediately = false, bool stopAllWithSameName = false) {
            InitIfNeeded();
            // Names are compared with ==, so a null name stops every other unnamed periodic.
            if (stopAllWithSameName) {
                StopAllFunc(functionName);
            }
            GameObject gameObject = new GameObject("FunctionPeriodic Object " + functionName, typeof(MonoBehaviourHook));
            FunctionPeriodic functionPeriodic = new FunctionPeriodic(gameObject, action, timer, testDestroy, functionName, useUnscaledDeltaTime);
            gameObject.GetComponent<MonoBehaviourHook>().onUpdate = functionPeriodic.Update;
            periodicList.Add(functionPeriodic);
            // This immediate call comes on top of the countdown, and testDestroy is not checked
            // after it.
            if (triggerImmediately) action();
            return functionPeriodic;
        }

        private static void StopAllFunc(string functionName) {
            // Walks a copy, because DestroySelf removes entries from periodicList.
            foreach (FunctionPeriodic functionPeriodic in periodicList.ToArray()) {
                if (functionPeriodic.functionName == functionName) {
                    functionPeriodic.DestroySelf();
                }
            }
        }


        private class MonoBehaviourHook : MonoBehaviour {
            public Action onUpdate;

            private void Update() {
                if (onUpdate != null) onUpdate();
            }
        }


        private GameObject gameObject;
        private Action action;
        private float timer;
        private float baseTimer;
        private Func<bool> testDestroy;
        private string functionName;
        private bool useUnscaledDeltaTime;
        private bool isDestroyed;

        private FunctionPeriodic(GameObject gameObject, Action action, float timer, Func<bool> testDestroy, string functionName, bool useUnscaledDeltaTime) {
            this.gameObject = gameObject;
            this.action = action;
            this.timer = timer;
            this.baseTimer = timer;
            this.testDestroy = testDestroy;
            this.functionName = functionName;
            this.useUnscaledDeltaTime = useUnscaledDeltaTime;
        }

        private void Update() {
            // Object.Destroy takes effect later, so this flag stops a destroyed instance from
            // firing in the meantime.
            if (isDestroyed) return;
            timer -= useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timer <= 0) {
                action();
                if (testDestroy != null && testDestroy()) {
                    DestroySelf();
                } else {
                    // Adding the period, rather than resetting to it, keeps the overshoot. With
                    // timer 1 and 0.3 s frames, the timer reaches -0.2 on the fifth frame, fires
                    // and restarts at 0.8, so calls average one per second. At most one call
                    // happens per frame.
                    timer += baseTimer;
                }
            }
        }

        public void DestroySelf() {
            if (isDestroyed) return;
            isDestroyed = true;
            UnityEngine.Object.Destroy(gameObject);
            periodicList.Remove(this);
        }
    }
}
