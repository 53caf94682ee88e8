/*
 * Ranged attack tied to an animation that fires a guided arrow. BeginAttack stores the target and
 * callbacks and plays the attack animation. On the FIRE_ARROW trigger, an arrow is launched along
 * a direction aimed at the target or ahead of it, and the arrow is also handed the target and
 * guidedArrowAmount. The private OnAnimComplete and OnAnimInterrupted methods serve as the
 * animation callbacks, and CancelAttack passes them back to the walker to clear or idle only
 * matching handlers. While activeTargetObject is set, Update re-aims the animation each frame and
 * cancels once the target is beyond cancelAttackDistance.
 */
using System;
using UnityEngine;

public class V_AttackAnimated_ArrowGuided : V_IAttackAnimated_Class {

    private V_Object unitObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private float attackRange;
    private float attackFrameRateMod;
    
    private float arrowSpeed;
    private float cancelAttackDistance;
    private int damageAmount;
    private bool leadTarget;
    private float leadTargetAmount;
    private Team.Combined enemyTeamCombined;

    private V_AnimationSystem.UnitAnimType arrowAttackAnimType;
    /// <summary>
    /// Passed unchanged to CreateArrowGuided together with the target object.
    /// </summary>
    private float guidedArrowAmount;
    /// <summary>
    /// Set by BeginAttack and cleared by OnAnimComplete and CancelAttack; Update does nothing while
    /// it is null.
    /// </summary>
    private V_Object activeTargetObject;
    private V_IAttackTarget attackTarget;
    private Action OnAttackCancelled;
    private Action OnAttackComplete;

    public V_AttackAnimated_ArrowGuided(V_Object unitObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, float attackRange, float attackFrameRateMod, float arrowSpeed, int damageAmount, float cancelAttackDistance, bool leadTarget, float leadTargetAmount, Team.Combined enemyTeamCombined, float guidedArrowAmount, V_AnimationSystem.UnitAnimType arrowAttackAnimType) {
        this.unitObject = unitObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.attackRange = attackRange;
        this.attackFrameRateMod = attackFrameRateMod;
        this.arrowSpeed = arrowSpeed;
        this.damageAmount = damageAmount;
        this.cancelAttackDistance = cancelAttackDistance;
        this.leadTarget = leadTarget;
        this.leadTargetAmount = leadTargetAmount;
        this.enemyTeamCombined = enemyTeamCombined;
        this.guidedArrowAmount = guidedArrowAmount;
        this.arrowAttackAnimType = arrowAttackAnimType;
    }



    public override event EventHandler<OnBeginAttackEventArgs> OnBeginAttack;
    public override event EventHandler OnCancelAttack;
    public override event EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;    
    public override event EventHandler<OnAnimTriggerEventArgs> OnAnimTrigger;


    public override float GetAttackRange() {
        return attackRange;
    }

    public override void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete) {
        V_Object targetObject = attackTarget.targetObject;

        if (OnBeginAttack != null) OnBeginAttack(this, new OnBeginAttackEventArgs { attackTarget = attackTarget });
        this.attackTarget = attackTarget;
        this.OnAttackCancelled = OnAttackCancelled;
        this.OnAttackComplete = OnAttackComplete;

        this.activeTargetObject = targetObject;

        // Delegates built from the same instance and method compare equal, which lets CancelAttack
        // recognise these handlers later.
        unitAnimation.PlayAnimForced(arrowAttackAnimType, targetObject.GetPosition() - objectWalkerAnimated.GetPosition(), attackFrameRateMod,
        OnAnimComplete,
        (string trigger) => {
            // Trigger
            if (trigger == "FIRE_ARROW") {
                // Fire Arrow!
                Vector3 dirToEnemy;
                // The initial direction is chosen when the trigger fires, from the targetObject
                // captured by this lambda rather than activeTargetObject.
                if (!leadTarget) {
                    // Do not lead target
                    dirToEnemy = targetObject.GetPosition() - unitObject.GetPosition();
                } else {
                    // Lead the target
                    V_IObjectWalker enemyWalker = targetObject.GetLogic<V_IObjectWalker>();
                    if (enemyWalker != null && enemyWalker.IsMoving()) {
                        // Calculate how long it would take the target to reach us
                        float enemyReachDistance = Vector3.Distance(targetObject.GetPosition(), unitObject.GetPosition()) / arrowSpeed;
                        enemyReachDistance *= leadTargetAmount;
                        // See where the enemy will be
                        Vector3 enemyFuturePosition = targetObject.GetPosition() + (enemyWalker.GetLastMoveDir() * enemyWalker.GetSpeed()) * enemyReachDistance;
                        dirToEnemy = enemyFuturePosition - unitObject.GetPosition();
                    } else {
                        // Does not support this logic, or not moving
                        dirToEnemy = targetObject.GetPosition() - unitObject.GetPosition();
                    }
                }
                // If the aim point coincides with the unit, Vector3.Normalize yields a zero
                // vector.
                dirToEnemy.Normalize();

                // The hit callback damages the hit object by damageAmount only when it has a
                // V_HealthSystem, and returns true for every hit.
                V_Object.CreateArrowGuided(unitObject, unitObject.GetPosition(), dirToEnemy, targetObject, arrowSpeed, guidedArrowAmount, enemyTeamCombined, (V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject) => {                
                    V_HealthSystem healthSystem = hitObject.GetLogic<V_HealthSystem>();
                    if (healthSystem != null) {
                        healthSystem.Damage(arrowObject, damageAmount);
                    }
                    return true;
                });
            }

            
            // Raised for every trigger name, FIRE_ARROW included, after any arrow has been
            // launched.
            if (OnAnimTrigger != null) OnAnimTrigger(this, new OnAnimTriggerEventArgs { unitAnimType = arrowAttackAnimType, trigger = trigger });
        },
        OnAnimInterrupted);
    }

    private void OnAnimComplete(V_AnimationSystem.UnitAnim unitAnim) {
        // Complete
        activeTargetObject = null;
        if (OnCompleteAttack != null) OnCompleteAttack(this, new OnCompleteAttackEventArgs { attackTarget = attackTarget });
        OnAttackComplete();
    }

    private void OnAnimInterrupted(V_AnimationSystem.UnitAnim interruptedUnitAnim, V_AnimationSystem.UnitAnim unitAnim, bool alreadyLooped) {
        // Cancellation is reported only when alreadyLooped is false.
        if (!alreadyLooped) {
            OnAttackCancelled();
        }
    }

    public override void CancelAttack() {
        // CancelAttack itself never calls OnAttackCancelled; Update calls it right after on an
        // out-of-range cancel.
        objectWalkerAnimated.ClearOnAnimInterruptedIfMatches(OnAnimInterrupted);
        objectWalkerAnimated.PlayAnimIdleIfOnCompleteMatches(OnAnimComplete);
        activeTargetObject = null;
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
    }

    public override void Update(float deltaTime) {
        if (activeTargetObject != null) {
            // Leaving cancelAttackDistance first cancels the attack, then reports it to the
            // caller.
            if (Vector3.Distance(unitObject.GetPosition(), activeTargetObject.GetPosition()) > cancelAttackDistance) {
                CancelAttack();
                OnAttackCancelled();                
            } else {
                // Within range, the current unit-to-target vector is passed to the animation each
                // frame, so the direction follows a moving target.
                unitAnimation.UpdateAnim(arrowAttackAnimType, activeTargetObject.GetPosition() - unitObject.GetPosition(), attackFrameRateMod);
            }
        }
    }
    
}
