/*
 * Adds a component that passes the object's Start, Update, LateUpdate and OnDestroy messages to
 * optional actions. Code without its own MonoBehaviour can then hook into an object's lifetime.
 */
using System;
using UnityEngine;

namespace CodeMonkey.MonoBehaviours {

    /// <summary>
    /// Runs actions on an object's messages, e.g. to unsubscribe from events when a UI row is
    /// destroyed.
    /// </summary>
    public class ComponentActions : MonoBehaviour {

        public Action OnDestroyFunc;
        public Action OnStartFunc;
        public Action OnUpdateFunc;
        public Action OnLateUpdateFunc;

        /// <summary>
        /// Only OnDestroyFunc has no default, but it may still be null, and an action that is not
        /// set is skipped. The public fields can be reassigned after the component is added.
        /// </summary>
        public static ComponentActions AddComponent(GameObject gameObject, Action OnDestroyFunc, Action OnStartFunc = null, Action OnUpdateFunc = null, Action OnLateUpdateFunc = null) {
            ComponentActions componentActions = gameObject.AddComponent<ComponentActions>();
            componentActions.OnDestroyFunc = OnDestroyFunc;
            componentActions.OnStartFunc = OnStartFunc;
            componentActions.OnUpdateFunc = OnUpdateFunc;
            componentActions.OnLateUpdateFunc = OnLateUpdateFunc;
            return componentActions;
        }

        private void Start() {
            if (OnStartFunc != null) OnStartFunc();
        }

        private void Update() {
            if (OnUpdateFunc != null) OnUpdateFunc();
        }

        private void LateUpdate() {
            if (OnLateUpdateFunc != null) OnLateUpdateFunc();
        }

        /// <summary>
        /// Runs when the component or its GameObject is destroyed, and also when the scene holding
        /// it unloads.
        /// </summary>
        private void OnDestroy() {
            if (OnDestroyFunc != null) OnDestroyFunc();
        }
    }
}
