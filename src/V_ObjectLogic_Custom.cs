/*
 * Turns the object-logic update and activation calls into events, so behaviour can be supplied as
 * handlers. AddUpdateEvent subscribes one handler to any mix of the three update events. The
 * update methods raise their event only while active, each time with fresh args carrying
 * deltaTime. SetActive and SetInactive flip the flag and announce the change.
 */
using System;
using UnityEngine;

// Custom Logic that sets the function logic when called
public class V_ObjectLogic_Custom : V_IObjectActiveLogic, V_IActiveInactive {
    public class OnUpdateEventArgs : EventArgs {
        public float deltaTime;
    }

    public event EventHandler<OnUpdateEventArgs> OnUpdate;

    public event EventHandler<OnUpdateEventArgs> OnUpdateAsSuperLogicActive;
    public event EventHandler<OnUpdateEventArgs> OnUpdateAsSuperLogicInactive;

    public event EventHandler OnSetActive;
    public event EventHandler OnSetInactive;

    bool active;

    /// <summary>
    /// Starts active with no handlers, so updates do nothing until something subscribes.
    /// </summary>
    public V_ObjectLogic_Custom() {
        active = true;
    }

    public V_ObjectLogic_Custom(EventHandler<OnUpdateEventArgs> onUpdateEvent, bool isUpdate = true, bool isUpdateAsSuperLogicActive = true, bool isUpdateAsSuperLogicInactive = true) {
        active = true;
        AddUpdateEvent(onUpdateEvent, isUpdate, isUpdateAsSuperLogicActive, isUpdateAsSuperLogicInactive);
    }

    /// <summary>
    /// The same handler can sit on several events; with all three flags set it runs on whichever
    /// update path is called.
    /// </summary>
    public void AddUpdateEvent(EventHandler<OnUpdateEventArgs> onUpdateEvent, bool isUpdate, bool isUpdateAsSuperLogicActive, bool isUpdateAsSuperLogicInactive) {
        if (isUpdate) {
            OnUpdate += onUpdateEvent;
        }
        if (isUpdateAsSuperLogicActive) {
            OnUpdateAsSuperLogicActive += onUpdateEvent;
        }
        if (isUpdateAsSuperLogicInactive) {
            OnUpdateAsSuperLogicInactive += onUpdateEvent;
        }
    }

    public void Update(float deltaTime) {
        if (!active) return;

        if (OnUpdate != null) OnUpdate(this, new OnUpdateEventArgs {
            deltaTime = deltaTime,
        });
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        if (!active) return;

        if (OnUpdateAsSuperLogicActive != null) OnUpdateAsSuperLogicActive(this, new OnUpdateEventArgs {
            deltaTime = deltaTime,
        });
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (!active) return;

        if (OnUpdateAsSuperLogicInactive != null) OnUpdateAsSuperLogicInactive(this, new OnUpdateEventArgs {
            deltaTime = deltaTime,
        });
    }

    /// <summary>
    /// Raises OnSetActive even if the logic is already active; both activation events fire on every
    /// call, not only when the state changes.
    /// </summary>
    public void SetActive() {
        active = true;

        if (OnSetActive != null) OnSetActive(this, EventArgs.Empty);
    }

    public void SetInactive() {
        active = false;

        if (OnSetInactive != null) OnSetInactive(this, EventArgs.Empty);
    }
}
