/*
 * Timer-only attack that spawns nothing. After BeginAttack, Update accumulates deltaTime, and once
 * it reaches attackTimeMax it raises OnCompleteAttack and calls the caller's completion callback.
 * The attack's effect is left to those handlers, and CancelAttack clears the target so neither
 * runs.
 */
using System;
using UnityEngine;


/*
 * Custom Attack; No frame rate dependency, will be called based on time
 * */
public class V_Attack_Custom : V_IAttack_Class {

    private V_Object unitObject;


    private float attackRange;
    private float attackTimeMax;

    private float attackTime;
    private V_IAttackTarget activeAttackTarget;
    private Action OnAttackCancelled;
    private Action OnAttackComplete;

    public V_Attack_Custom(V_Object unitObject, float attackRange, float attackTimeMax) {
        this.unitObject = unitObject;
        this.attackRange = attackRange;
        this.attackTimeMax = attackTimeMax;
    }

    
    public override event EventHandler<OnBeginAttackEventArgs> OnBeginAttack;
    public override event EventHandler OnCancelAttack;
    public override event EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;


    public override float GetAttackRange() {
        return attackRange;
    }
    
    /// <summary>
    /// Update compares against the current value, so a change mid-attack applies on the next Update
    /// without resetting elapsed time. Lowering it from 2 to 1 after 1.5 seconds fires at once.
    /// </summary>
    public void SetAttackTimeMax(float attackTimeMax) {
        this.attackTimeMax = attackTimeMax;
    }

    public override void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete) {
        if (OnBeginAttack != null) OnBeginAttack(this, new OnBeginAttackEventArgs { attackTarget = attackTarget });
        this.OnAttackCancelled = OnAttackCancelled;
        this.OnAttackComplete = OnAttackComplete;

        this.activeAttackTarget = attackTarget;

        attackTime = 0f;
    }

    public override void CancelAttack() {
        if (OnCancelAttack != null) OnCancelAttack(this, EventArgs.Empty);
        activeAttackTarget = null;
    }

    public override void Update(float deltaTime) {
        if (activeAttackTarget != null) {
            attackTime += deltaTime;
            if (attackTime >= attackTimeMax) {
                // Event handlers still see the target as active. It is cleared before
                // OnAttackComplete, so an attack begun in that callback keeps its target.
                if (OnCompleteAttack != null) OnCompleteAttack(this, new OnCompleteAttackEventArgs { attackTarget = activeAttackTarget });
                activeAttackTarget = null;
                OnAttackComplete();
            }
        }
    }
    
}
