/*
 * Runs a stationary attacker that searches for enemies around a position and attacks one at a
 * time. A closest-target finder asks GetTargetList for candidates and hands its pick to
 * FoundTarget. FoundTarget claims the shared super logic slot, subscribes to the target's death
 * and starts the attack. When an attack completes or is cancelled, the target is re-checked, and
 * the attacker either attacks it again or drops it and goes back to searching. Update holds back
 * both the search and the running attack until the cooldown is over, and DestroySelf removes the
 * death subscription still held on the current target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_StaticAttackSingleTarget : V_IObjectActiveLogic, V_IDestroySelf
{
    //primary vars
    private V_Object objectParent;
    private V_ITarget_Actor targetActor;
    private Func<Vector3> GetPosition;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private float targetRange;

    //derived vars
    private Team.Combined enemyTeamCombined;
    /// <summary>
    /// Built in the constructor with a .1f cooldown, GetTargetList as its candidate source and
    /// FoundTarget as its result callback; Update only ticks it while state is LookingForTarget.
    /// </summary>
    private V_ObjectLogic_GetClosestTarget unitLogicFindTarget;

    //active vars
    private V_Object objectTarget;
    /// <summary>
    /// Cached alongside objectTarget; its OnDead subscription is held while a target is set and is
    /// removed in ResetActiveTarget or DestroySelf.
    /// </summary>
    private V_HealthSystem objectTarget_HealthSystem;

    //old vars
    private V_IAttack iattack; 

    private V_ICooldown cooldown;
    
    private State state;

    private List<V_Object> ignoreTargetList;

    public V_ObjectLogic_StaticAttackSingleTarget(V_Object objectParent, V_ITarget_Actor targetActor, Team.Combined enemyTeamCombined, Func<Vector3> GetPosition, V_ICooldown cooldown, float targetRange, V_IAttack iattack, V_ISuperLogic superLogic, int superLogicPriority)
    {
        this.objectParent = objectParent; 
        this.targetActor = targetActor;
        this.enemyTeamCombined = enemyTeamCombined;
        this.GetPosition = GetPosition;
        this.cooldown = cooldown;
        this.targetRange = targetRange;      
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        this.iattack = iattack;

        this.ignoreTargetList = new List<V_Object>();

        unitLogicFindTarget = new V_ObjectLogic_GetClosestTarget(new V_ICooldown_Class(.1f), GetPosition, GetTargetList, null, FoundTarget);

        state = State.LookingForTarget;
    }

    public V_Object GetObjectParent()
    {
        return objectParent;
    }

    private List<V_Object> GetIgnoreTargetList()
    {
        return ignoreTargetList;
    }

    private Team.Combined GetEnemyTeamCombined()
    {
        return enemyTeamCombined;
    }

    private float GetTargetRange()
    {      
        return targetRange;
    }

    private List<V_Object> GetTargetList()
    {


        // Takes nearby objects from the spatial query, then keeps only those on an enemy team,
        // within targetRange by exact distance, targetable by this actor, and with a health system
        // that is not dead.
        List<V_Object> vObjectList = V_Object.GetList(GetPosition(), GetTargetRange());

        vObjectList = V_Object.FilterObjectList(vObjectList, delegate (V_Object vObject) {
            bool correctTeam = GetEnemyTeamCombined().ContainsTeam(vObject.GetTeam());
            bool inRange = Vector3.Distance(GetPosition(), vObject.GetPosition()) <= GetTargetRange();
            V_ITarget_Actee target = vObject.GetLogic<V_ITarget_Actee>();
            V_HealthSystem healthSystem = vObject.GetLogic<V_HealthSystem>();

            return correctTeam && inRange && target != null && target.CanBeTargeted(targetActor) && healthSystem != null && !healthSystem.IsDead();
        });

        return vObjectList;


    }

    private void FoundTarget(V_Object vObject)
    {
           
        
        // The target is only taken when this logic wins the super logic slot at its priority;
        // otherwise the found object is ignored, state stays LookingForTarget, and the finder
        // keeps running on later updates.
        if (superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted))
        {
            objectTarget = vObject;
            ignoreTargetList.Add(objectTarget);
            objectTarget_HealthSystem = objectTarget.GetLogic<V_HealthSystem>();

            // Subscribed before the attack starts, so a death during the attack cancels it through
            // ObjectTargetHealthSystem_OnDead.
            objectTarget_HealthSystem.OnDead += ObjectTargetHealthSystem_OnDead;



            AttackTarget();
        }
        else
        {
            

        }



    }



    public V_IAttack GetAttack()
    {
        return iattack;
    }

    public void SetCooldown(V_ICooldown cooldown)
    {
        this.cooldown = cooldown;
    }

    public void Update(float deltaTime)
    {
        // The cooldown ticks on every call, but nothing else runs until it is over, so while it is
        // active neither the search nor the ongoing attack advances.
        cooldown.Update(deltaTime);

        if (!cooldown.IsCooldownOver())
        {
            return;
        }

        switch (state)
        {
            case State.LookingForTarget:
                unitLogicFindTarget.Update(deltaTime);
                break;            
            case State.AttackingTarget:
                iattack.Update(deltaTime);
                break;            
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime)
    {      
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime)
    {
        // If this logic's priority is greater than the active one's, it keeps running fully so
        // FoundTarget can try to take the slot. For example, priority 5 against an active 3 runs
        // Update, while 3 against 5 only ticks the cooldown.
        if (superLogicPriority > superLogic.GetSuperLogicPriority())
        {        
            Update(deltaTime);
        }
        else
        {
            cooldown.Update(deltaTime);
        }
    }

    /// <summary>
    /// Called when another logic takes the slot: an attack in progress is cancelled and the target
    /// released, while searching needs no cleanup.
    /// </summary>
    private void OnSuperLogicInterrupted()
    {
        switch (state)
        {
            case State.LookingForTarget: break;
            case State.AttackingTarget:
                iattack.CancelAttack();
                ResetActiveTarget();
                break;
        }
    }



    private void AttackTarget()
    {
        if (objectTarget == null)
        {
            return;
        }

        state = State.AttackingTarget;

        // The attack reports back through OnAttackCancelled or OnAttackComplete, and both lead to
        // TestIfTargetIsStillValid.
        iattack.BeginAttack(new V_IAttackTarget(objectTarget), OnAttackCancelled, OnAttackComplete);       
    }

 

    private void OnAttackCancelled()
    {      
        TestIfTargetIsStillValid();      
    }

    private void OnAttackComplete()
    {
        TestIfTargetIsStillValid();
    }

    private void ResetActiveTarget()
    {

        switch (state)
        {
            case State.LookingForTarget: break;
            case State.AttackingTarget:
                // Releases the slot only if this logic still holds it, then undoes each step
                // FoundTarget took and returns to searching.
                superLogic.ClearSuperLogicIfMatches(this);
                ignoreTargetList.Remove(objectTarget);
                objectTarget = null;

                objectTarget_HealthSystem.OnDead -= ObjectTargetHealthSystem_OnDead;
                objectTarget_HealthSystem = null;

                state = State.LookingForTarget;
                break;
        }

    }

    private void TestIfTargetIsStillValid()
    {

        switch (state)
        {
            case State.LookingForTarget: break;
            case State.AttackingTarget:


                // The checks run in order: a dead target, a cooldown still running, or a target
                // beyond the attack's own range each release the target; otherwise it is attacked
                // again. The range here is iattack.GetAttackRange, not targetRange. With
                // targetRange 50 and attack range 30, an attack begins on a target found at 40,
                // and the target is dropped when that attack ends.
                if (objectTarget_HealthSystem.IsDead())
                {
                    ResetActiveTarget();
                    return;
                }

                if (cooldown != null && !cooldown.IsCooldownOver())
                {
                    ResetActiveTarget();
                    return;
                }

                if (Vector3.Distance(GetPosition(), objectTarget.GetPosition()) <= iattack.GetAttackRange())
                {
                    AttackTarget();
                }
                else
                {
                    ResetActiveTarget();
                }



                break;
        }
    }

    private void ObjectTargetHealthSystem_OnDead(object sender, EventArgs e)
    {
        switch (state)
        {
            case State.LookingForTarget: break;
            case State.AttackingTarget:
                // The running attack is cancelled before the target is released and searching
                // resumes.
                iattack.CancelAttack();
                ResetActiveTarget();

                break;
        }


    }


    /// <summary>
    /// Removes the death subscription so that a target dying after this logic is gone does not call
    /// back into it.
    /// </summary>
    public void DestroySelf()
    {
        if(objectTarget_HealthSystem != null)
        objectTarget_HealthSystem.OnDead -= ObjectTargetHealthSystem_OnDead;
    }

    private enum State
    {
        LookingForTarget,      
        AttackingTarget,
    }



}
