/*
 * Drives a healer that picks the nearest wounded friendly unit other than itself, follows it, and
 * heals it one point per animation until its health is full. Update only searches. Once the super
 * logic slot is won, the walker's arrival callback starts the heal animation, and each completion
 * decides whether to heal again, walk closer or stop. The target's OnDead event, a movement
 * interrupt and super logic interruption all end in ClearHealActee, which releases the slot,
 * unsubscribes and returns to searching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_UnitHealer : V_IObjectActiveLogic, V_IHeal_Actor, V_IHasObjectParent
{

    /// <summary>
    /// Distance at which the walker stops and healing begins.
    /// </summary>
    private const float HEAL_DISTANCE = 10F;

    private V_Object parentObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;

    private Team.Combined friendlyTeamCombined;
    private V_IHeal_Actee activeHealActee;
    private State state;

    

    public V_ObjectLogic_UnitHealer(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Team.Combined friendlyTeamCombined, V_ISuperLogic superLogic, int superLogicPriority)
    {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.friendlyTeamCombined = friendlyTeamCombined;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        state = State.LookingForUnit;

    }

    public V_Object GetParentObject()
    {
        return parentObject;
    }

    public void Update(float deltaTime)
    {



        switch (state)
        {
            
            case State.LookingForUnit:
                {
                    V_IHeal_Actee iHealActee = FindHealActee();
                    if (iHealActee != null)
                    {
                        if (superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted))
                        {
                            activeHealActee = iHealActee;
                            // Subscribed before moving, so a target that dies on the way or during
                            // a heal is dropped.
                            activeHealActee.OnDead += HealActee_OnDead;
                            MoveToHealActee();
                        }
                    }
                    else
                    {

                    }
                   
                }

                break;

            case State.MovingToUnit:
                break;

            case State.HealingUnit:
                //control is in animation
                break;
        }

    }

    public void UpdateAsSuperLogicActive(float deltaTime)
    {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime)
    {

    }

    private void OnSuperLogicInterrupted()
    {
        // The walk is stopped only when one is running; ClearHealActee does nothing while still
        // searching.
        if (state == State.MovingToUnit)
        {
            objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToActeePosition);
        }
        ClearHealActee();
    }

    private void OnArrivedAtHealActeePosition(Vector3 pos)
    {
        state = State.HealingUnit;
        BeginHeal();
    }
    private void MoveToHealActee()
    {
        state = State.MovingToUnit;
        // Passes the target's position getter rather than a fixed point, so the walk follows a
        // moving target; .05f and HEAL_DISTANCE are the other movement arguments.
        objectWalkerAnimated.MoveTo(activeHealActee.GetPosition, .05f, HEAL_DISTANCE, null, OnArrivedAtHealActeePosition, OnInterruptedMovementToActeePosition);
    }

    private void BeginHeal()
    {
        // The healing is done in the completion callback; an interruption goes to
        // OnAnimInterrupted_Heal, which does nothing.
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, activeHealActee.GetPosition() - objectWalkerAnimated.GetPosition(), 2f, OnAnimComplete_Heal, null, OnAnimInterrupted_Heal);   
    }


    private void OnInterruptedMovementToActeePosition(Vector3 pos)
    {
        ClearHealActee();
    }

    private void HealActee_OnDead(object sender, EventArgs e)
    {
        if (sender == (object)activeHealActee)
        {
            if (state == State.MovingToUnit)
            {
                objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToActeePosition);
            }

            ClearHealActee();
        }
    }



    private void OnAnimComplete_Heal(V_AnimationSystem.UnitAnim unitAnim)
    {
        // The animation can finish after the target was cleared, for example when it died
        // mid-heal, so the callback returns unless a heal is still active.
        if (state != State.HealingUnit || activeHealActee == null)
        {
            return;
        }
        // Each completed animation heals 1.
        activeHealActee.Heal(this, 1);

        // After a heal, a target with full health is released, and one closer than 20 gets another
        // heal in place. Otherwise the healer walks back to within HEAL_DISTANCE. For example, a
        // target that drifted 25 units away is followed until it is 10 units away, and healing
        // resumes on arrival.
        if (activeHealActee.IsHealthFull())
        {
            ClearHealActee();           
        }
        else if(Vector3.Distance(objectWalkerAnimated.GetPosition(), activeHealActee.GetPosition()) < 20f)
        {
            BeginHeal();
        }
        else
        {        
            MoveToHealActee();
        }
        
    }

    private void OnAnimInterrupted_Heal(V_AnimationSystem.UnitAnim interruptedUnitAnim, V_AnimationSystem.UnitAnim unitAnim, bool alreadyLooped)
    {

    }

    private void ClearHealActee()
    {
        switch (state)
        {
            case State.MovingToUnit:
            case State.HealingUnit:
                superLogic.ClearSuperLogicIfMatches(this);
                activeHealActee.OnDead -= HealActee_OnDead;
                activeHealActee = null;
                state = State.LookingForUnit;
                break;
        }


    }

    private V_IHeal_Actee FindHealActee()
    {
        Vector3 pos = objectWalkerAnimated.GetPosition();
        // Searches units within 400 of the healer; allies are those whose team is in
        // friendlyTeamCombined.
        List<V_Object> objectList = V_Object.GetList(pos, 400, QuadrantSystem.Single.Type.Unit);
        V_IHeal_Actee closestActee = null;

        foreach (V_Object vObject in objectList)
        {

            if (!friendlyTeamCombined.ContainsTeam(vObject.GetTeam()))
            {
                continue;
            }

            // The healer's own object is skipped so it never targets itself.
            if((object)vObject == (object)parentObject)
            {
                continue;
            }

            V_IHeal_Actee healActee = vObject.GetLogic<V_IHeal_Actee>();
            if (healActee != null && healActee.NeedsHealth())
            {


                if (closestActee == null)
                {
                    closestActee = healActee;
                }
                else
                {
                    // The strict comparison keeps the first of two equally distant candidates;
                    // null means no one in range needs healing.
                    if (Vector3.Distance(pos, healActee.GetPosition()) < Vector3.Distance(pos, closestActee.GetPosition()))
                    {
                        closestActee = healActee;
                    }
                }

            }


        }


        return closestActee;
    }

    private enum State
    {
        LookingForUnit,        
        MovingToUnit,
        HealingUnit,
    }

   
}
