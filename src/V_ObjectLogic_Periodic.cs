/*
 * While active, calls OnTick at a fixed interval on every update path.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Periodic : V_IObjectActiveLogic, V_IActiveInactive {

    bool active;
    float timerMax;
    float timer;
    Action OnTick;

    public V_ObjectLogic_Periodic(float timer, Action OnTick) {
        this.active = true;
        this.timerMax = timer;
        this.timer = this.timerMax;

        this.OnTick = OnTick;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        this.timer -= deltaTime;
        // This is a loop, so one long frame can fire several ticks: with interval 1, timer 0.3 and
        // delta 1.5, the timer goes to -1.2, ticks, goes to -0.2, ticks again, and ends at 0.8.
        while (this.timer <= 0) {
            this.OnTick();
            this.timer += this.timerMax;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// Resuming keeps the remaining time; the timer is not reset.
    /// </summary>
    public void SetActive() {
        this.active = true;
    }

    public void SetInactive() {
        this.active = false;
    }
}
