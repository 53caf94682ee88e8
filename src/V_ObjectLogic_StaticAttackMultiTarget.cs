/*
 * Attacks every valid enemy in range at once from a fixed spot, on a cooldown. While looking, and
 * once the cooldown is over, it collects all living, targetable enemy-team objects within
 * targetRange. It then tries to take the super-logic slot, registering an interruption handler. On
 * success it starts one attack against the whole list and stays in AttackingTarget, advancing that
 * attack. Completion, cancellation or interruption returns it to LookingForTarget and clears the
 * slot. When another logic holds the slot, this one runs fully only if its priority is higher, and
 * otherwise just ticks its cooldown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static V_IMeleeAttack;

public class V_ObjectLogic_StaticAttackMultiTarget : V_IObjectActiveLogic, V_IActiveInactive, V_IObjectLogic {
    
    //GET SET
    public V_IAttack GetAttack() { return iattack; }
    //VARIABLES
    private V_Object objectParent;
    private V_ITarget_Actor targetActor;
    private Func<Vector3> GetPosition;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private float targetRange;
    private Team.Combined enemyTeamCombined;
    private List<V_Object> targetObjectList;
    private V_IAttack iattack;
    private State state;
    private List<V_Object> ignoreTargetList;
    private V_ICooldown cooldown;
    /// <summary>
    /// The logic starts active. SetActive and SetInactive only flip this flag, which makes Update
    /// return at once.
    /// </summary>
    private bool active = true;

    public V_ObjectLogic_StaticAttackMultiTarget(V_Object objectParent, V_ITarget_Actor targetActor, Team.Combined enemyTeamCombined,
        Func<Vector3> GetPosition, V_ICooldown cooldown, float targetRange, V_IAttack iattack, V_ISuperLogic superLogic, int superLogicPriority) {
        this.objectParent = objectParent;
        this.targetActor = targetActor;
        this.enemyTeamCombined = enemyTeamCombined;
        this.GetPosition = GetPosition;
        this.cooldown = cooldown;
        this.targetRange = targetRange;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        this.iattack = iattack;
        ignoreTargetList = new List<V_Object>();
        state = State.LookingForTarget;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }

    private List<V_Object> GetIgnoreTargetList() {
        return ignoreTargetList;
    }

    private Team.Combined GetEnemyTeamCombined() {
        return enemyTeamCombined;
    }

    private float GetTargetRange() {
        return targetRange;
    }

    private List<V_Object> GetTargetList() {
        // The query radius and the filter's distance check both use targetRange.
        List<V_Object> vObjectList = V_Object.GetList(GetPosition(), GetTargetRange());
        vObjectList = V_Object.FilterObjectList(vObjectList, vObject => {
            bool isEnemy = GetEnemyTeamCombined().ContainsTeam(vObject.GetTeam());
            bool inRange = Vector3.Distance(GetPosition(), vObject.GetPosition()) <= GetTargetRange();
            V_ITarget_Actee targetActee = vObject.GetLogic<V_ITarget_Actee>();
            V_HealthSystem healthSystem = vObject.GetLogic<V_HealthSystem>();

            // A candidate needs all of these: a team in enemyTeamCombined, a V_ITarget_Actee that
            // accepts this logic's actor, and a health system that is not dead.
            return isEnemy && inRange && targetActee != null && targetActee.CanBeTargeted(targetActor) && healthSystem != null && !healthSystem.IsDead();
        });
        return vObjectList;
    }

    public void SetCooldown(V_ICooldown cooldown) {
        this.cooldown = cooldown;
    }

    public void Update(float deltaTime) {
        if (!active) {
            return;
        }

        cooldown.Update(deltaTime);
        // This check sits before the switch, so the running attack is also only advanced on
        // updates where the cooldown reports over.
        if (!cooldown.IsCooldownOver()) {
            return;
        }

        switch (state) {
            case State.LookingForTarget:
                List<V_Object> targetObjectList = GetTargetList();
                // Because of the short-circuit, an empty scan never tries to claim the slot.
                if (targetObjectList.Count > 0 && superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted)) {
                    this.targetObjectList = targetObjectList;
                    AttackTargetList();
                }
                break;
            case State.AttackingTarget:
                iattack.Update(deltaTime);
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        // Own priority 3 against a current 2 runs the full update, which may claim the slot. With
        // 2 against 3, or equal priorities, only the cooldown advances, so the logic is ready when
        // the slot frees.
        if (superLogicPriority > superLogic.GetSuperLogicPriority()) {
            Update(deltaTime);
        }else {
            cooldown.Update(deltaTime);
        }
    }

    /// <summary>
    /// An interruption while looking for targets needs no cleanup. While attacking, the attack is
    /// cancelled and the logic returns to scanning.
    /// </summary>
    private void OnSuperLogicInterrupted() {
        switch (state) {
            case State.AttackingTarget:
                iattack.CancelAttack();
                ResetActiveTarget();
                break;
        }
    }

    private void AttackTargetList() {
        if (targetObjectList != null && targetObjectList.Count > 0) {
            state = State.AttackingTarget;
            iattack.BeginAttack(new V_IAttackTarget(targetObjectList), OnAttackCancelled, OnAttackComplete);
        }
    }

    private void OnAttackCancelled() {
        ResetActiveTarget();
    }

    private void OnAttackComplete() {
        ResetActiveTarget();
    }

    /// <summary>
    /// The state check makes repeated resets harmless. If CancelAttack also raises
    /// OnAttackCancelled, the second call finds LookingForTarget and does nothing.
    /// </summary>
    private void ResetActiveTarget() {
        switch (state) {
            case State.AttackingTarget:
                superLogic.ClearSuperLogicIfMatches(this);
                targetObjectList = null;
                state = State.LookingForTarget;
                break;
        }
    }

    //STRUCTS/CLASSES/ENUMS
    private enum State {
        LookingForTarget,
        AttackingTarget,
    }
}
