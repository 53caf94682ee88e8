/*
 * While active, counts down once from the given time, calls OnTimerComplete and then deactivates
 * itself.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Timer : V_IObjectActiveLogic, V_IActiveInactive {

    bool active;
    float timerMax;
    float timer;
    Action OnTimerComplete;

    public V_ObjectLogic_Timer(float timer, Action OnTimerComplete) {
        this.active = true;
        this.timerMax = timer;
        this.timer = this.timerMax;

        this.OnTimerComplete = OnTimerComplete;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        this.timer -= deltaTime;
        // Any overshoot is dropped, because the timer stops here.
        if (this.timer <= 0) {
            this.OnTimerComplete();
            this.SetInactive(); // Disable self on complete
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// Reactivating always restarts the full time, so SetActive also serves as a restart.
    /// </summary>
    public void SetActive() {
        this.active = true;
        this.timer = this.timerMax;
    }

    public void SetInactive() {
        this.active = false;
    }
}
