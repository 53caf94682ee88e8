/*
 * Reacts to a numeric health system's events for the parent object. Death plays a counter-hit
 * sound there, and damage spawns blood aimed away from the attacker. DestroySelf removes all four
 * subscriptions.
 */
using UnityEngine;

public class V_ObjectTransform_HealthSystemNumber : V_IDestroySelf {
    private V_IObjectTransform objectTransformParent;
    private V_IHealthSystemNumber healthSystemNumber;

    public V_ObjectTransform_HealthSystemNumber(V_IObjectTransform objectTransformParent, V_IHealthSystemNumber healthSystemNumber) {
        this.objectTransformParent = objectTransformParent;
        this.healthSystemNumber = healthSystemNumber;

        healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
        healthSystemNumber.OnDamaged += HealthSystemNumber_OnDamaged;
        healthSystemNumber.OnDamagedStillAlive += HealthSystemNumber_OnDamagedStillAlive;
        healthSystemNumber.OnHeal += HealthSystemNumber_OnHeal;
    }


    private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
        Sound_Manager.PlaySound(Sound_Manager.Sound.Hit_Counter, objectTransformParent.GetPosition(), null);
    }

    private void HealthSystemNumber_OnDamaged(object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) {
        V_Object attacker = e.attacker;
        // The attacker is optional. When it is null, the position stays zero, so the direction is
        // the parent's own position vector; a parent at (3,4) then gives (3,4).
        Vector3 attackerPosition = Vector3.zero;
        if(attacker != null) {
            V_IHasWorldPosition attackerHasWorldPosition = attacker.GetLogic<V_IHasWorldPosition>();
            attackerPosition = attackerHasWorldPosition.GetPosition();
        }
        // The leading argument 5 is passed to the overload that takes it; the position and
        // direction follow as in the button variant.
        Blood_Handler.SpawnBlood(5, objectTransformParent.GetPosition(), objectTransformParent.GetPosition() - attackerPosition);
    }

    private void HealthSystemNumber_OnDamagedStillAlive(object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) {
    }

    private void HealthSystemNumber_OnHeal(object sender, V_IHealthSystemNumber_Class.OnHealEventArgs e) {
    }

    public void DestroySelf() {
        healthSystemNumber.OnDead -= HealthSystemNumber_OnDead;
        healthSystemNumber.OnDamaged -= HealthSystemNumber_OnDamaged;
        healthSystemNumber.OnDamagedStillAlive -= HealthSystemNumber_OnDamagedStillAlive;
        healthSystemNumber.OnHeal -= HealthSystemNumber_OnHeal;
    }
}
