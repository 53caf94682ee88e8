/*
 * Subscribes to a button health system's events and spawns blood at the parent object on each
 * damage event, aimed away from the attacker. The handlers for the other events have empty bodies.
 * DestroySelf removes every subscription it made.
 */
using UnityEngine;

public class V_ObjectTransform_HealthSystemButtonBlood : V_IDestroySelf {

    private V_IObjectTransform objectTransformParent;
    private V_IHealthSystemButton healthSystemButton;

    public V_ObjectTransform_HealthSystemButtonBlood(V_IObjectTransform objectTransformParent, V_IHealthSystemButton healthSystemButton) {
        this.objectTransformParent = objectTransformParent;
        this.healthSystemButton = healthSystemButton;

        healthSystemButton.OnDead += HealthSystemButton_OnDead;
        healthSystemButton.OnDeadByCombo += HealthSystemButton_OnDeadByCombo;
        healthSystemButton.OnDamaged += HealthSystemButton_OnDamaged;
        healthSystemButton.OnDamagedStillAlive += HealthSystemButton_OnDamagedStillAlive;
        healthSystemButton.OnHitWrongHealthButton += HealthSystemButton_OnHitWrongHealthButton;
        healthSystemButton.OnHeal += HealthSystemButton_OnHeal;
    }

    public void DestroySelf() {
        healthSystemButton.OnDead -= HealthSystemButton_OnDead;
        healthSystemButton.OnDeadByCombo -= HealthSystemButton_OnDeadByCombo;
        healthSystemButton.OnDamaged -= HealthSystemButton_OnDamaged;
        healthSystemButton.OnDamagedStillAlive -= HealthSystemButton_OnDamagedStillAlive;
        healthSystemButton.OnHitWrongHealthButton -= HealthSystemButton_OnHitWrongHealthButton;
        healthSystemButton.OnHeal -= HealthSystemButton_OnHeal;
    }

    #region Death

    private void HealthSystemButton_OnDead(object sender, V_IHealthSystemButton_Class.OnDeadEventArgs e) {
    }

    private void HealthSystemButton_OnDeadByCombo(object sender, V_IHealthSystemButton_Class.OnDeadByComboEventArgs e) {
    }

    private void HealthSystemButton_OnDamagedStillAlive(object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) {
    }

    #endregion

    private void HealthSystemButton_OnDamaged(object sender, V_IHealthSystemButton_Class.OnDamagedEventArgs e) {
        
        // The direction is the parent's position minus the attacker's. For example, a parent at
        // (2,0) and an attacker at (0,0) give (2,0), which points away from the attacker.
        // e.attacker is read without a null check, so damage events must carry an attacker.
        Blood_Handler.SpawnBlood(objectTransformParent.GetPosition(), objectTransformParent.GetPosition() - e.attacker.GetPosition());
    }

    private void HealthSystemButton_OnHitWrongHealthButton(object sender, V_IHealthSystemButton_Class.OnHitWrongHealthButtonEventArgs e) {
    }

    private void HealthSystemButton_OnHeal(object sender, V_IHealthSystemButton_Class.OnHealEventArgs e) {
    }

}
