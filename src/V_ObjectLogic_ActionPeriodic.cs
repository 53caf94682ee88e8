/*
 * Invokes an action each time its cooldown elapses and relies on the cooldown's auto-reset to
 * repeat. It ignores super-logic state, since both hooks forward to Update.
 */
using UnityEngine;
using System;

public class V_ObjectLogic_ActionPeriodic : V_IObjectActiveLogic {

    private V_Object parentObject;
    private V_ICooldown cooldown;
    private Action action;

    public V_ObjectLogic_ActionPeriodic(V_Object parentObject, V_ICooldown cooldown, Action action) {
        this.parentObject = parentObject;
        this.cooldown = cooldown;
        this.action = action;
    }

    public void Update(float deltaTime) {
        if (cooldown.TryUpdateAutoReset(deltaTime)) {
            action();
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}
