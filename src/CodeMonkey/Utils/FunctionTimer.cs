/*
 * Create builds a GameObject with MonoBehaviourHook, whose Update counts the timer down. It also
 * adds the timer to activeTimerList, the shared list that the stop-by-name methods search. When
 * the delay runs out, or on DestroySelf, the object is destroyed and the timer leaves the list.
 * FunctionTimerObject offers the same countdown without a GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Runs an action once after a delay. Each timer lives on its own GameObject whose Update
    /// counts down, so timers stop with the scene that made them.
    /// </summary>
    public class FunctionTimer {

        private static List<FunctionTimer> activeTimerList;
        private static GameObject initGameObject;

        private static void InitIfNeeded() {
            // The list is rebuilt whenever the global marker object is gone, for example after a
            // scene load destroyed it along with that scene's timers.
            if (initGameObject == null) {
                initGameObject = new GameObject("FunctionTimer_Global");
                activeTimerList = new List<FunctionTimer>();
            }
        }

        public static FunctionTimer Create(Action action, float timer, string functionName = null, bool useUnscaledDeltaTime = false, bool stopAllWithSameName = false) {
            InitIfNeeded();
            // Cancels pending timers of the same name first, so a restarted timer replaces its
            // earlier copies. Names are compared with ==, so a null name matches other unnamed
            // timers.
            if (stopAllWithSameName) {
                StopAllTimersWithName(functionName);
            }
            GameObject gameObject = new GameObject("FunctionTimer Object " + functionName, typeof(MonoBehaviourHook));
            FunctionTimer functionTimer = new FunctionTimer(gameObject, action, timer, functionName, useUnscaledDeltaTime);
            gameObject.GetComponent<MonoBehaviourHook>().onUpdate = functionTimer.Update;
            activeTimerList.Add(functionTimer);
            return functionTimer;
        }

        public static void StopFirstTimerWithName(string functionName) {
            InitIfNeeded();
            foreach (FunctionTimer functionTimer in activeTimerList) {
                if (functionTimer.functionName == functionName) {
                    functionTimer.DestroySelf();
                    // Returning right after the removal stops the loop from going on over the list
                    // it just changed. Later timers with the same name keep running.
                    return;
                }
            }
        }

        public static void StopAllTimersWithName(string functionName) {
            InitIfNeeded();
            // Walks a copy, because each DestroySelf removes an entry from activeTimerList.
            foreach (FunctionTimer functionTimer in activeTimerList.ToArray()) {
                if (functionTimer.functionName == functionName) {
                    functionTimer.DestroySelf();
                }
            }
        }

        /// <summary>
        /// A timer that is not run by the engine; its owner calls Update.
        /// </summary>
        public static FunctionTimerObject CreateObject(Action callback, float timer) {
            return new FunctionTimerObject(callback, timer);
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
        private string functionName;
        private bool useUnscaledDeltaTime;
        private bool isDestroyed;

        private FunctionTimer(GameObject gameObject, Action action, float timer, string functionName, bool useUnscaledDeltaTime) {
            this.gameObject = gameObject;
            this.action = action;
            this.timer = timer;
            this.functionName = functionName;
            this.useUnscaledDeltaTime = useUnscaledDeltaTime;
        }

        private void Update() {
            // Covers the frames between DestroySelf and Unity actually destroying the object, so
            // the action never runs after a stop.
            if (isDestroyed) return;
            timer -= useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timer <= 0) {
                // The timer is removed before the action runs. The action can then start a new
                // timer, even one with the same name, and a stop-by-name inside it will not find
                // this finished timer. A zero or negative delay fires on the first Update.
                DestroySelf();
                action();
            }
        }

        public void DestroySelf() {
            isDestroyed = true;
            UnityEngine.Object.Destroy(gameObject);
            activeTimerList.Remove(this);
        }


        /// <summary>
        /// Returns true from Update once the callback has run.
        /// </summary>
        public class FunctionTimerObject {

            private float timer;
            private Action callback;

            public FunctionTimerObject(Action callback, float timer) {
                this.callback = callback;
                this.timer = timer;
            }

            public bool Update() {
                return Update(Time.deltaTime);
            }

            public bool Update(float deltaTime) {
                timer -= deltaTime;
                // The timer is not reset, so every later call runs callback again and returns
                // true. Callers should stop updating it once it returns true.
                if (timer <= 0) {
                    callback();
                    return true;
                }
                return false;
            }
        }
    }
}
