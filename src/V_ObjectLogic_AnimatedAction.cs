/*
 * Plays a forced unit animation when a condition holds and a cooldown is over, and runs the action
 * at a named trigger point inside that animation. Before starting, it must win the super logic at
 * the given priority; it then stops the walker and raises OnBeginAnimation. The super logic is
 * released at the trigger when clearSuperLogicOnTrigger is set, and otherwise when the animation
 * completes. On completion the walker goes back to idle and OnCompleteAnimation is raised.
 */
using UnityEngine;
using System;
using CodeMonkey;
using V_AnimationSystem;

public class V_ObjectLogic_AnimatedAction : V_IObjectActiveLogic {

    public event EventHandler<OnBeginAnimationEventArgs> OnBeginAnimation;
    public class OnBeginAnimationEventArgs : EventArgs { }
    public event EventHandler<OnCompleteAnimationEventArgs> OnCompleteAnimation;
    public class OnCompleteAnimationEventArgs : EventArgs { }

    private V_Object parentObject;
    private V_ICondition condition;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_IObjectWalker objectWalker;
    private V_UnitAnimation unitAnimation;
    private UnitAnimType unitAnimType;
    private Func<Vector3> GetAnimDir;
    private float frameRateMod;
    private string animTrigger;
    private V_ICooldown testConditionCooldown;
    private V_ICooldown cooldown;
    private Action action;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private bool clearSuperLogicOnTrigger;

    public V_ObjectLogic_AnimatedAction(V_Object parentObject, V_ICondition condition, V_ObjectWalkerAnimated objectWalkerAnimated, V_IObjectWalker objectWalker, V_UnitAnimation unitAnimation, UnitAnimType unitAnimType, Func<Vector3> GetAnimDir, float frameRateMod, string animTrigger, V_ICooldown testConditionCooldown, V_ICooldown cooldown, Action action, V_ISuperLogic superLogic, int superLogicPriority, bool clearSuperLogicOnTrigger) {
        this.parentObject = parentObject;
        this.condition = condition;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.objectWalker = objectWalker;
        this.unitAnimation = unitAnimation;
        this.unitAnimType = unitAnimType;
        this.GetAnimDir = GetAnimDir;
        this.frameRateMod = frameRateMod;
        this.animTrigger = animTrigger;
        this.testConditionCooldown = testConditionCooldown;
        this.cooldown = cooldown;
        this.action = action;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        this.clearSuperLogicOnTrigger = clearSuperLogicOnTrigger;
    }

    public void Update(float deltaTime) {
        cooldown.Update(deltaTime);
        if (testConditionCooldown.TryUpdateAutoReset(deltaTime)) {
            if (condition.TestCondition() && cooldown.IsCooldownOver()) {
                // If a higher-priority logic holds the super logic, nothing happens and the
                // cooldown is not reset, so the attempt repeats at the next condition test. Null
                // is passed as the interrupt callback.
                if (superLogic.TrySetSuperLogic(this, superLogicPriority, null)) {
                    cooldown.ResetCooldown();
                    objectWalker.StopMoving();
                    if (OnBeginAnimation != null) OnBeginAnimation(this, new OnBeginAnimationEventArgs());
                    // GetAnimDir is read only once, at start; the value is passed, so the
                    // animation is not re-aimed while it plays.
                    unitAnimation.PlayAnimForced(unitAnimType, GetAnimDir(), frameRateMod, OnAnimComplete, OnAnimTrigger, null);
                }
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    // Called upon animation complete
    private void OnAnimComplete(UnitAnim unitAnim) {
        // Passes this callback so the walker plays idle only if its current on-complete callback
        // still matches it.
        objectWalkerAnimated.PlayAnimIdleIfOnCompleteMatches(OnAnimComplete);
        superLogic.ClearSuperLogicIfMatches(this);
        if (OnCompleteAnimation != null) OnCompleteAnimation(this, new OnCompleteAnimationEventArgs { });
    }

    private void OnAnimTrigger(string trigger) {
        // The action fires only for the trigger equal to animTrigger. If the animation never emits
        // it, the action never runs, though completion still releases the super logic.
        if (trigger == animTrigger) {
            action();
            if (clearSuperLogicOnTrigger) {
                superLogic.ClearSuperLogicIfMatches(this);
            }
        }
    }
}
