/*
 * Tracks a stock of dash charges that starts at zero and refills one charge at a time. While the
 * count is below dashCountMax, Update adds deltaTime to a timer, and each time the timer reaches
 * dashRechargeTimerMax it adds one charge and keeps the overshoot. TryDash spends a charge. Events
 * report count changes and timer progress so displays can follow them. Update runs whether the
 * super logic is active or inactive, so recharging continues in both cases.
 */
using System;
using UnityEngine;
using static V_ObjectLogic_HandleDash;

/*
 * Manages being able to dash, the dash count and the recharge rate
 * */
public class V_ObjectLogic_HandleDash : V_IObjectActiveLogic {

    public event EventHandler<OnDashCountChangedEventArgs> OnDashCountChanged;
    public class OnDashCountChangedEventArgs : EventArgs {
        public int dashCount;
    }
    public event EventHandler<OnDashRechargeTimerChangedEventArgs> OnDashRechargeTimerChanged;
    public class OnDashRechargeTimerChangedEventArgs : EventArgs {
        public float dashRechargeTimer;
        public float dashRechargeTimerMax;
    }

    private int dashCount;
    private int dashCountMax;
    private float dashRechargeTimer;
    private float dashRechargeTimerMax;


    public V_ObjectLogic_HandleDash(int dashCountMax, float dashRechargeTimerMax) {
        this.dashCountMax = dashCountMax;
        // The count starts empty, so the first dash waits for a full recharge period unless
        // SetDashCount is called.
        dashCount = 0;
        this.dashRechargeTimerMax = dashRechargeTimerMax;
        dashRechargeTimer = 0;
    }

    /// <summary>
    /// The value is not clamped to dashCountMax; a count at or above the max stops recharging until
    /// dashes bring it back below.
    /// </summary>
    public void SetDashCount(int dashCount) {
        this.dashCount = dashCount;
        OnDashCountChanged?.Invoke(this, new OnDashCountChangedEventArgs {
            dashCount = dashCount
        });
    }

    public void SetDashRechargeTimerMax(float dashRechargeTimerMax) {
        this.dashRechargeTimerMax = dashRechargeTimerMax;
        OnDashRechargeTimerChanged?.Invoke(this, new OnDashRechargeTimerChangedEventArgs {
            dashRechargeTimer = dashRechargeTimer,
            dashRechargeTimerMax = dashRechargeTimerMax
        });
    }


    public float GetDashRechargeRatio() {
        // Example: timer 0.75 with max 1.5 gives 0.5. A max of 0 makes this float division return
        // NaN or infinity.
        return dashRechargeTimer / dashRechargeTimerMax;
    }

    public int GetDashCount() {
        return dashCount;
    }

    public float GetDashRechargeTimer() {
        return dashRechargeTimer;
    }

    public float GetDashRechargeTimerMax() {
        return dashRechargeTimerMax;
    }


    public bool TryDash() {
        if (dashCount > 0) {
            dashCount--;
            OnDashCountChanged?.Invoke(this, new OnDashCountChangedEventArgs {
                dashCount = dashCount
            });
            return true;
        } else {
            // Not enough dash available
            return false;
        }
    }


    public void Update(float deltaTime) {
        if (dashCount < dashCountMax) {
            // Dash counter is missing charges
            dashRechargeTimer += deltaTime;
            if (dashRechargeTimer >= dashRechargeTimerMax) {
                dashCount++;
                // Subtracting keeps the overshoot: with max 1, timer 0.9 and deltaTime 0.3, the
                // timer reaches 1.2, one charge is added and 0.2 carries over. At most one charge
                // is added per update, even when deltaTime spans several periods.
                dashRechargeTimer -= dashRechargeTimerMax;
                OnDashCountChanged?.Invoke(this, new OnDashCountChangedEventArgs {
                    dashCount = dashCount
                });
            }
            // This event fires on every update while charges are missing, not only when a charge
            // completes.
            OnDashRechargeTimerChanged?.Invoke(this, new OnDashRechargeTimerChangedEventArgs {
                dashRechargeTimer = dashRechargeTimer,
                dashRechargeTimerMax = dashRechargeTimerMax
            });
        }
    }


    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

}
