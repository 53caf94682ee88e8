/*
 * Destroys an object when its button health system reports death. On OnDead it first runs the
 * optional HealthSystemButton_OnDeadFunc callback and then calls DestroySelf on the parent object.
 * On OnDeadByCombo it destroys the object directly.
 */
using System;
using UnityEngine;
using static V_IHealthSystemButton_Class;

public class V_ObjectLogic_HandleDeath_Custom {

    private V_Object objectParent;
    private Func<Vector3> GetPosition;
    private V_IHealthSystemButton healthSystemButton;
    private V_IHealthSystemNumber healthSystemNumber;
    private V_ISuperLogic superLogic;

    /// <summary>
    /// This is a public field that callers assign after construction; it is read only when the
    /// death event fires, so it can be set at any time before then.
    /// </summary>
    public EventHandler<V_IHealthSystemButton_Class.OnDeadEventArgs> HealthSystemButton_OnDeadFunc;

    public EventHandler<V_IHealthSystemButton_Class.OnDeadByComboEventArgs> HealthSystemButton_OnDeadByComboFunc;


    public V_ObjectLogic_HandleDeath_Custom(V_Object objectParent, Func<Vector3> GetPosition, V_IHealthSystemButton healthSystemButton, V_IHealthSystemNumber healthSystemNumber) {
        this.objectParent = objectParent;
        this.GetPosition = GetPosition;
        this.healthSystemButton = healthSystemButton;
        this.healthSystemNumber = healthSystemNumber;

        healthSystemButton.OnDead += HealthSystemButton_OnDead;
        healthSystemButton.OnDeadByCombo += HealthSystemButton_OnDeadByCombo;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    private void HealthSystemButton_OnDead(object sender, OnDeadEventArgs e) {
        // The null check lets a death proceed with no callback assigned.
        if (HealthSystemButton_OnDeadFunc != null) {
            // The callback runs before DestroySelf, so it can still read the object's state.
            HealthSystemButton_OnDeadFunc(sender, e);
        }

        // Destroy Self
        objectParent.DestroySelf();
    }

    private void HealthSystemButton_OnDeadByCombo(object sender, OnDeadByComboEventArgs e) {
        // Destroy Self
        objectParent.DestroySelf();
    }

}
