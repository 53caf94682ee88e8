/*
 * Timer-driven ranged attack with no animation. BeginAttack stores the target and callbacks and
 * resets the timer. Each Update adds deltaTime until attackTimeMax is reached, then fires one
 * straight arrow, raises OnCompleteAttack and calls the caller's completion callback. A shot fires
 * at most once per BeginAttack, and CancelAttack clears the target so a pending shot never fires.
 */
using System;
using UnityEngine;


/*
 * Basic Attack; No frame rate dependency, will be called based on time
 * */
public class V_Attack_Arrow : V_IAttack_Class {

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
    /// Set only between BeginAttack and either the shot or CancelAttack; Update does nothing while
    /// it is null.
    /// </summary>
    private V_IAttackTarget activeAttackTarget;
    private Action OnAttackCancelled;
    private Action OnAttackComplete;

    public V_Attack_Arrow(V_Object unitObject, float attackRange, float arrowSpeed, int damageAmount, bool leadTarget, float leadTargetAmount, Team.Combined enemyTeamCombined, float attackTimeMax) {
        this.unitObject = unitObject;
        this.attackRange = attackRange;
        this.arrowSpeed = arrowSpeed;
        this.damageAmount = damageAmount;
        this.leadTarget = leadTarget;
        this.leadTargetAmount = leadTargetAmount;
        this.enemyTeamCombined = enemyTeamCombined;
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
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
        // The caller's OnAttackCancelled is not invoked here.
        activeAttackTarget = null;
    }

    public override void Update(float deltaTime) {
        if (activeAttackTarget != null) {
            attackTime += deltaTime;
            // The comparison uses greater-or-equal. With attackTimeMax 1 and steps of 0.3, the
            // shot fires on the fourth Update at 1.2, and an attackTimeMax of 0 fires on the first
            // Update.
            if (attackTime >= attackTimeMax) {
                V_Object targetObject = activeAttackTarget.targetObject;

                Vector3 dirToEnemy;

                // Aim uses the target's position at firing time, optionally pushed ahead along its
                // last move direction by its speed times the flight time scaled by
                // leadTargetAmount.
                if (!leadTarget) {
                    // Do not lead target
                    dirToEnemy = targetObject.GetPosition() - unitObject.GetPosition();
                } else {
                    // Lead the target
                    V_IObjectWalker enemyWalker = targetObject.GetLogic<V_IObjectWalker>();
                    // Leading needs a V_IObjectWalker that reports IsMoving; otherwise the arrow
                    // aims at the target's current position.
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

                // The hit callback damages only objects with a V_HealthSystem, by damageAmount,
                // and returns true for every hit.
                V_Object.CreateArrow(unitObject, unitObject.GetPosition(), dirToEnemy, arrowSpeed, enemyTeamCombined, (V_Object arrowObject, V_Object arrowFiredFromObject, V_Object hitObject) => {               
                    V_HealthSystem healthSystem = hitObject.GetLogic<V_HealthSystem>();
                    if (healthSystem != null) {
                        healthSystem.Damage(arrowObject, damageAmount);
                    }
                    return true;
                });
                // activeAttackTarget is cleared before Complete is raised and OnAttackComplete
                // called, so nothing fires again unless the callback begins a new attack.
                V_IAttackTarget completedAttackTarget = activeAttackTarget;
                activeAttackTarget = null;
                if (OnCompleteAttack != null) OnCompleteAttack(this, new OnCompleteAttackEventArgs { attackTarget = completedAttackTarget });
                OnAttackComplete();
            }
        }
    }
    
}
