/*
 * Wraps a single animated attack. BeginAttack plays the attack animation toward the target and
 * routes the animation system's complete, trigger and interrupt callbacks to this class's events,
 * to the optional constructor callbacks and to the caller's callbacks. Named animation triggers
 * are looked up in triggerDic and run against the target, so effects are timed by the animation.
 * Update only raises OnUpdate, and CancelAttack raises OnCancelAttack and returns the walker to
 * idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_AttackAnimated : V_IAttackAnimated_Class {

    private V_Object unitObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private float attackRange;
    /// <summary>
    /// Maps trigger names raised by the attack animation to actions that receive the target object;
    /// trigger names not in the dictionary only raise OnAnimTrigger.
    /// </summary>
    private Dictionary<string, Action<V_Object>> triggerDic;
    private V_AnimationSystem.UnitAnimType attackAnimType;
    private float attackFrameRateMod;
    private Action OnAnimComplete;
    private Action OnAnimInterrupted;

    public V_AttackAnimated(V_Object unitObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, float attackRange, Dictionary<string, Action<V_Object>> triggerDic, V_AnimationSystem.UnitAnimType attackAnimType, float attackFrameRateMod, Action OnAnimComplete, Action OnAnimInterrupted) {
        this.unitObject = unitObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.attackRange = attackRange;
        this.triggerDic = triggerDic;
        this.attackAnimType = attackAnimType;
        this.attackFrameRateMod = attackFrameRateMod;
        this.OnAnimComplete = OnAnimComplete;
        this.OnAnimInterrupted = OnAnimInterrupted;
    }

    
    public override event EventHandler<OnBeginAttackEventArgs> OnBeginAttack;       
    public override event EventHandler OnCancelAttack;        
    public override event EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;        
    public override event EventHandler<OnUpdateEventArgs> OnUpdate;        
    public override event EventHandler<OnAnimTriggerEventArgs> OnAnimTrigger;


    public override float GetAttackRange() {
        return attackRange;
    }

    public override void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete) {
        V_Object targetObject = attackTarget.targetObject;

        if (OnBeginAttack != null) OnBeginAttack(this, new OnBeginAttackEventArgs { attackTarget = attackTarget });

        // The vector passed is from the walker to the target when the attack starts. Each call
        // builds new lambdas that capture its own attackTarget and caller callbacks.
        unitAnimation.PlayAnimForced(attackAnimType, targetObject.GetPosition() - objectWalkerAnimated.GetPosition(), attackFrameRateMod,
        (V_AnimationSystem.UnitAnim unitAnim) => {
            // Complete
            if (OnCompleteAttack != null) OnCompleteAttack(this, new OnCompleteAttackEventArgs { attackTarget = attackTarget });
            // On completion the OnCompleteAttack event runs first, then the optional constructor
            // callback, which may be null. The caller's callback runs last and has no null check.
            if (OnAnimComplete != null) OnAnimComplete();
            OnAttackComplete();
        },
        (string trigger) => {
            // Trigger
            foreach(string triggerKey in triggerDic.Keys) {
                // Dictionary keys are unique, so at most one action runs per trigger, and it
                // receives the target captured when the attack began.
                if (trigger == triggerKey) {
                    triggerDic[trigger](targetObject);
                }
            }

            if (OnAnimTrigger != null) OnAnimTrigger(this, new OnAnimTriggerEventArgs { unitAnimType = attackAnimType, trigger = trigger });
        },
        (V_AnimationSystem.UnitAnim interruptedUnitAnim, V_AnimationSystem.UnitAnim unitAnim, bool alreadyLooped) => {
            // Interrupted
            if (!alreadyLooped) {
                // When alreadyLooped is true, neither cancellation callback runs.
                if (OnAnimInterrupted != null) OnAnimInterrupted();
                OnAttackCancelled();
            }
        });
    }

    public override void Update(float deltaTime) {
        if (OnUpdate != null) OnUpdate(this, new OnUpdateEventArgs { deltaTime = deltaTime });
    }

    public override void CancelAttack() {
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
        // CancelAttack does not call the caller's OnAttackCancelled; only an animation
        // interruption reaches it.
        objectWalkerAnimated.PlayAnimIdle();
    }
}
