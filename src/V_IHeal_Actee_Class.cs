/*
 * Wraps a numeric health system as a heal target. Its position is read from a supplied function,
 * and the health system's death event is raised again with this object as sender and empty event
 * arguments, so the attacker details are not passed on.
 */
using System;
using UnityEngine;

public class V_IHeal_Actee_Class : V_IHeal_Actee {

    private V_IHealthSystemNumber healthSystemNumber;
    private Func<Vector3> GetPositionFunc;

    public V_IHeal_Actee_Class(V_IHealthSystemNumber healthSystemNumber, Func<Vector3> GetPositionFunc) {
        this.healthSystemNumber = healthSystemNumber;
        this.GetPositionFunc = GetPositionFunc;

        healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
    }

    public event EventHandler OnDead;
    private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
        if (OnDead != null) OnDead(this, EventArgs.Empty);
    }

    public Vector3 GetPosition() {
        return GetPositionFunc();
    }

    /// <summary>
    /// True below 60 percent health: a ratio of 0.55 needs healing, while 0.6 does not.
    /// </summary>
    public bool NeedsHealth() {
        return healthSystemNumber.GetHealthRatio() < .6f;
    }

    public bool IsHealthFull() {
        return healthSystemNumber.GetHealthRatio() >= 1f;
    }

    public void Heal(V_IHeal_Actor healActor, int healAmount) {
        healthSystemNumber.Heal(healActor, healAmount);
    }

}
