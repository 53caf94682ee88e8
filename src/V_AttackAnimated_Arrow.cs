/*
 * Ranged attack tied to an animation. BeginAttack stores the target and callbacks and plays the
 * attack animation, and when the animation raises FIRE_ARROW, a straight arrow is spawned toward
 * the target or toward a predicted position ahead of it. The private OnAnimComplete and
 * OnAnimInterrupted methods are the animation callbacks, and CancelAttack hands the same methods
 * to the walker so it only clears or idles matching handlers. activeTargetObject stays set while
 * an attack runs, and Update uses it to re-aim each frame and to cancel once the target is beyond
 * cancelAttackDistance.
 */
using System;
using UnityEngine;

public class V_AttackAnimated_Arrow : V_IAttackAnimated_Class {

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
    /// Set by BeginAttack and cleared on completion, interruption or cancel; Update does nothing
    /// while it is null.
    /// </summary>
    private V_Object activeTargetObject;
    private V_IAttackTarget attackTarget;
    private Action OnAttackCancelled;
    private Action OnAttackComplete;

    public V_AttackAnimated_Arrow(V_Object unitObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, float attackRange, float attackFrameRateMod, float arrowSpeed, int damageAmount, float cancelAttackDistance, bool leadTarget, float leadTargetAmount, Team.Combined enemyTeamCombined, V_AnimationSystem.UnitAnimType arrowAttackAnimType) {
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

        // Delegates made from the same instance and method compare equal, which lets CancelAttack
        // later recognise these two handlers.
        unitAnimation.PlayAnimForced(arrowAttackAnimType, targetObject.GetPosition() - objectWalkerAnimated.GetPosition(), attackFrameRateMod,
        OnAnimComplete,
        (string trigger) => {
            // Trigger
            if (trigger == "FIRE_ARROW") {
                // Fire Arrow!
                Vector3 dirToEnemy;
                // Aim is computed when the trigger fires, using the targetObject captured by this
                // lambda rather than activeTargetObject.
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
                // V_HealthSystem, and returns true either way.
                V_Object.CreateArrow(unitObject, unitObject.GetPosition(), dirToEnemy, arrowSpeed, enemyTeamCombined, (V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject) => {                
                    V_HealthSystem healthSystem = hitObject.GetLogic<V_HealthSystem>();
                    if (healthSystem != null) {
                        healthSystem.Damage(arrowObject, damageAmount);
                    }
                    return true;
                });
            }

            
            // OnAnimTrigger is raised for every trigger name, FIRE_ARROW included, after any arrow
            // has been spawned.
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
        activeTargetObject = null;
        // activeTargetObject is cleared in both cases so Update stops re-aiming; cancellation is
        // reported only when alreadyLooped is false.
        if (!alreadyLooped) {
            OnAttackCancelled();
        }
    }

    public override void CancelAttack() {
        // CancelAttack itself never calls OnAttackCancelled; Update calls it right after when the
        // target goes out of range.
        objectWalkerAnimated.ClearOnAnimInterruptedIfMatches(OnAnimInterrupted);
        objectWalkerAnimated.PlayAnimIdleIfOnCompleteMatches(OnAnimComplete);
        activeTargetObject = null;
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
    }

    public override void Update(float deltaTime) {
        if (activeTargetObject != null) {
            if (Vector3.Distance(unitObject.GetPosition(), activeTargetObject.GetPosition()) > cancelAttackDistance) {
                // Leaving cancelAttackDistance first cancels the attack, then reports it to the
                // caller.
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
