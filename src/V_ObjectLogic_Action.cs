/*
 * Runs an action when a condition holds and a cooldown has elapsed, testing the condition only as
 * often as a second cooldown allows. Both super-logic hooks forward to Update, so it ticks whether
 * or not it holds the super logic.
 */
using UnityEngine;
using System;

// Technically don't need this since we have lambas now, 
// i.e. can just add the object function as a Action into the ActionEventChain
public class V_ObjectLogic_Action : V_IObjectActiveLogic {

    private V_Object parentObject;
    private V_ICondition condition;
    private V_ICooldown testConditionCooldown;
    private V_ICooldown cooldown;
    private Action action;

    public V_ObjectLogic_Action(V_Object parentObject, V_ICondition condition, V_ICooldown testConditionCooldown, V_ICooldown cooldown, Action action) {
        this.parentObject = parentObject;
        this.condition = condition;
        this.testConditionCooldown = testConditionCooldown;
        this.cooldown = cooldown;
        this.action = action;
    }

    public void Update(float deltaTime) {
        // The main cooldown ticks every frame, even on frames when the condition is not tested.
        cooldown.Update(deltaTime);
        if (testConditionCooldown.TryUpdateAutoReset(deltaTime)) {
            if (condition.TestCondition() && cooldown.IsCooldownOver()) {
                // The reset comes before the action, so the next run waits a full cooldown from
                // this point.
                cooldown.ResetCooldown();
                action();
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
