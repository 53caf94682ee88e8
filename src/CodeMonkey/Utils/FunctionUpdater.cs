/*
 * Runs a caller's function once per frame. Each updater gets its own GameObject carrying the
 * nested MonoBehaviourHook, whose Unity Update forwards to the updater's private Update. A
 * Func<bool> that returns true ends the updater. The Action overloads wrap the action to return
 * false, so those run until DestroyUpdater or DestroySelf is called. All updaters share a static
 * list, which InitIfNeeded sets up before the first one is made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Calls a function every frame until it returns true or the updater is destroyed. Each
    /// updater lives on its own GameObject, so it stops with the scene that made it.
    /// </summary>
    public class FunctionUpdater {

        private static List<FunctionUpdater> updaterList;
        private static GameObject initGameObject;

        /// <summary>
        /// Starts a new, empty list whenever the global object is missing or Unity reports it
        /// destroyed, so updaters recorded before that are dropped from the list.
        /// </summary>
        private static void InitIfNeeded() {
            if (initGameObject == null) {
                initGameObject = new GameObject("FunctionUpdater_Global");
                updaterList = new List<FunctionUpdater>();
            }
        }

        public static FunctionUpdater Create(Action updateFunc) {
            return Create(() => { updateFunc(); return false; }, "");
        }

        public static FunctionUpdater Create(Action updateFunc, string functionName) {
            return Create(() => { updateFunc(); return false; }, functionName);
        }

        public static FunctionUpdater Create(Func<bool> updateFunc) {
            return Create(updateFunc, "");
        }

        public static FunctionUpdater Create(Func<bool> updateFunc, string functionName) {
            InitIfNeeded();
            GameObject gameObject = new GameObject("FunctionUpdater Object " + functionName, typeof(MonoBehaviourHook));
            FunctionUpdater functionUpdater = new FunctionUpdater(gameObject, updateFunc);
            // Until this assignment the hook's onUpdate is null, so its Update does nothing.
            gameObject.GetComponent<MonoBehaviourHook>().onUpdate = functionUpdater.Update;
            updaterList.Add(functionUpdater);
            return functionUpdater;
        }

        public static void DestroyUpdater(FunctionUpdater functionUpdater) {
            if (functionUpdater != null) functionUpdater.DestroySelf();
        }


        private class MonoBehaviourHook : MonoBehaviour {
            public Action onUpdate;

            private void Update() {
                if (onUpdate != null) onUpdate();
            }
        }


        private GameObject gameObject;
        private Func<bool> updateFunc;
        private bool isDestroyed;

        private FunctionUpdater(GameObject gameObject, Func<bool> updateFunc) {
            this.gameObject = gameObject;
            this.updateFunc = updateFunc;
        }

        private void Update() {
            if (isDestroyed) return;
            if (updateFunc()) {
                DestroySelf();
            }
        }

        public void DestroySelf() {
            // Object.Destroy takes effect only at the end of the frame. This flag, also checked in
            // Update, keeps a second call from repeating the work and stops updateFunc from
            // running again meanwhile.
            if (isDestroyed) return;
            isDestroyed = true;
            UnityEngine.Object.Destroy(gameObject);
            updaterList.Remove(this);
        }
    }
}
