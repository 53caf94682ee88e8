/*
 * Drives another object's active state from two conditions. It applies the preset state to the
 * target at once. Each update then tests only the condition for leaving the current state and
 * switches the target when that condition holds. Its own flag changes only through these
 * transitions, not through other calls to the target.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_HandleActiveInactive : V_IObjectActiveLogic {
    
    V_IActiveInactive iactiveInactive;

    bool active;

    Func<bool> TestSetActive;
    Func<bool> TestSetInactive;

    public V_ObjectLogic_HandleActiveInactive(V_IActiveInactive iactiveInactive, Func<bool> TestSetActive, Func<bool> TestSetInactive, bool presetActive) {
        this.iactiveInactive = iactiveInactive;
        this.TestSetActive = TestSetActive;
        this.TestSetInactive = TestSetInactive;

        this.active = presetActive;
        if (presetActive) {
            iactiveInactive.SetActive();
        }
        else {
            iactiveInactive.SetInactive();
        }
    }

    public void Update(float deltaTime) {
        // Only one test runs per call, so at most one switch happens per update.
        if (this.active) {
            if (this.TestSetInactive()) {
                this.active = false;
                this.iactiveInactive.SetInactive();
            }
        }
        else {
            if (this.TestSetActive()) {
                this.active = true;
                this.iactiveInactive.SetActive();
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}
