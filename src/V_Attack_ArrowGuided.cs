/*
 * Timer-driven attack with no animation that fires a guided arrow. BeginAttack stores the target
 * and callbacks and resets the timer. Each Update adds deltaTime until attackTimeMax is reached,
 * then launches one arrow, raises OnCompleteAttack and calls the caller's completion callback.
 * CancelAttack clears the target, which stops Update before the shot fires.
 */
using System;
using UnityEngine;


/*
 * Basic Attack; No frame rate dependency, will be called based on time
 * */
public class V_Attack_ArrowGuided : V_IAttack_Class {

    private V_Object unitObject;


    private float attackRange;
    private float arrowSpeed;
    private int damageAmount;
    private bool leadTarget;
    private float leadTargetAmount;
    private Team.Combined enemyTeamCombined;
    private float attackTimeMax;

    private float attackTime;
    /// <summary>
    /// Passed unchanged to CreateArrowGuided along with the target object.
    /// </summary>
    private float guidedArrowAmount;
    /// <summary>
    /// Set only between BeginAttack and either the shot or CancelAttack; Update does nothing while
    /// it is null.
    /// </summary>
    private V_IAttackTarget activeAttackTarget;
    private Action OnAttackCancelled;
    private Action OnAttackComplete;

    public V_Attack_ArrowGuided(V_Object unitObject, float attackRange, float arrowSpeed, int damageAmount, bool leadTarget, float leadTargetAmount, Team.Combined enemyTeamCombined,float guidedArrowAmount, float attackTimeMax) {
        this.unitObject = unitObject;
        this.attackRange = attackRange;
        this.arrowSpeed = arrowSpeed;
        this.damageAmount = damageAmount;
        this.leadTarget = leadTarget;
        this.leadTargetAmount = leadTargetAmount;
        this.enemyTeamCombined = enemyTeamCombined;
        this.guidedArrowAmount = guidedArrowAmount;
        this.attackTimeMax = attackTimeMax;
    }

    
    public override event EventHandler<OnBeginAttackEventArgs> OnBeginAttack;
    public override event EventHandler OnCancelAttack;
    public override event EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;


    public override float GetAttackRange() {
        return attackRange;
    }

    public override void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete) {
        if (OnBeginAttack != null) OnBeginAttack(this, new OnBeginAttackEventArgs { attackTarget = attackTarget });

        this.OnAttackCancelled = OnAttackCancelled;
        this.OnAttackComplete = OnAttackComplete;

        this.activeAttackTarget = attackTarget;

        // Calling BeginAttack again during an attack replaces the target and restarts the timer
        // from zero.
        attackTime = 0f;
    }

    public override void CancelAttack() {
        // The caller's OnAttackCancelled is not invoked here.
        activeAttackTarget = null;
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
    }

    public override void Update(float deltaTime) {
        if (activeAttackTarget != null) {
            attackTime += deltaTime;
            // With attackTimeMax 1 and steps of 0.3, the shot fires on the fourth Update at 1.2.
            if (attackTime >= attackTimeMax) {
                V_Object targetObject = activeAttackTarget.targetObject;

                Vector3 dirToEnemy;

                // The initial direction uses the target's position at firing time. When leading,
                // it is pushed ahead along the last move direction by speed times flight time
                // scaled by leadTargetAmount.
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
                dirToEnemy.Normalize();

                // Besides the initial direction, the arrow receives targetObject and
                // guidedArrowAmount. The hit callback damages only objects with a V_HealthSystem
                // and returns true for every hit.
                V_Object.CreateArrowGuided(unitObject, unitObject.GetPosition(), dirToEnemy, targetObject, arrowSpeed, guidedArrowAmount, enemyTeamCombined, (V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject) => {                
                    V_HealthSystem healthSystem = hitObject.GetLogic<V_HealthSystem>();
                    if (healthSystem != null) {
                        healthSystem.Damage(arrowObject, damageAmount);
                    }
                    return true;
                });
                // Event handlers still see the target as active. It is cleared before
                // OnAttackComplete, so an attack begun in that callback keeps its target.
                if (OnCompleteAttack != null) OnCompleteAttack(this, new OnCompleteAttackEventArgs { attackTarget = activeAttackTarget });
                activeAttackTarget = null;
                OnAttackComplete();
            }
        }
    }
    
}
