/*
 * Destroys an object through the supplied ObjectDestroySelf action when either its number health
 * system or its button health system raises OnDead. SetHealthSystemButton allows the button health
 * system to be swapped or removed at runtime and moves the event subscriptions with it.
 */
using System;
using UnityEngine;
using static MyUtils;
using static V_IHealthSystemButton_Class;
using static V_IHealthSystemNumber_Class;

public class V_ObjectLogic_HandleDeath_Legacy {

    private DelVector3 GetPosition;
    private V_IHealthSystemButton healthSystemButton;
    private V_IHealthSystemNumber healthSystemNumber;
    private Action ObjectDestroySelf;

    public V_ObjectLogic_HandleDeath_Legacy(DelVector3 GetPosition, V_IHealthSystemButton healthSystemButton, V_IHealthSystemNumber healthSystemNumber, Action ObjectDestroySelf) {
        this.GetPosition = GetPosition;
        this.healthSystemNumber = healthSystemNumber;
        this.ObjectDestroySelf = ObjectDestroySelf;

        // The constructor routes through SetHealthSystemButton to reuse its null handling. The
        // field is still null at this point, so nothing is unsubscribed. Passing null leaves only
        // the number health system able to trigger destruction.
        SetHealthSystemButton(healthSystemButton);

        // The number health system is subscribed once here and cannot be replaced later.
        healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
    }



    public void SetHealthSystemButton(V_IHealthSystemButton healthSystemButton) {
        // The old system is unsubscribed first, so its death no longer destroys this object.
        // Passing the same instance again leaves exactly one subscription per event rather than
        // two.
        if (this.healthSystemButton != null) {
            this.healthSystemButton.OnDead -= HealthSystemButton_OnDead;
            this.healthSystemButton.OnDeadByCombo -= HealthSystemButton_OnDeadByCombo;
        }
        this.healthSystemButton = healthSystemButton;

        if (healthSystemButton != null) {
            healthSystemButton.OnDead += HealthSystemButton_OnDead;
            healthSystemButton.OnDeadByCombo += HealthSystemButton_OnDeadByCombo;
        }
    }

    private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
        // Destroy Self
        ObjectDestroySelf();
    }

    private void HealthSystemButton_OnDead(object sender, V_IHealthSystemButton_Class.OnDeadEventArgs e) {
        // Destroy Self
        ObjectDestroySelf();
    }

    private void HealthSystemButton_OnDeadByCombo(object sender, OnDeadByComboEventArgs e) {
    }
}
