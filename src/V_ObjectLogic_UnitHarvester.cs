/*
 * Drives a gatherer that finds the nearest resource with payload left, walks to it, and harvests
 * until its inventory is full or the resource runs out. Update searches while in
 * LookingForHarvestActee. In HarvestingHarvestActee it passes each frame's delta time to the
 * resource, which calls OnHarvestComplete with the gathered items. Walker interrupts, the
 * resource's OnPayloadDepleted event and super logic interruption all end in ClearHarvestActee,
 * which releases the slot and the event subscription and returns to searching. DestroySelf removes
 * any subscription still held at teardown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_UnitHarvester : V_IObjectActiveLogic, V_IHarvest_Actor, V_IDestroySelf
{

    /// <summary>
    /// Arrival distance from the resource; also used to build the alternative positions passed to
    /// the walker.
    /// </summary>
    private const float HARVEST_RANGE = 15f;


    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_Inventory inventory;
    /// <summary>
    /// Search radius for the spatial query in FindHarvestActee.
    /// </summary>
    private float findHarvestActeeDistance;


    private V_IHarvest_Actee iharvestActee;
    /// <summary>
    /// Created once in the constructor from HARVEST_RANGE and reused on every trip.
    /// </summary>
    private V_IObjectWalker_Class.AlternativePositions harvestAlternativePositions;




    private State state;

    
    public V_ObjectLogic_UnitHarvester(V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_Inventory inventory, float findHarvestActeeDistance, V_ISuperLogic superLogic, int superLogicPriority)
    {
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.inventory = inventory;
        this.findHarvestActeeDistance = findHarvestActeeDistance;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        state = State.LookingForHarvestActee;

        harvestAlternativePositions = V_IObjectWalker_Class.AlternativePositions.CreateAlternativePositions(HARVEST_RANGE);
    }



    public void Update(float deltaTime)
    {
        switch (state)
        {
            


            case State.LookingForHarvestActee:
                // A full inventory leaves the harvester idle in this state; it only searches while
                // there is room.
                if (inventory.IsFull())
                {
                  
                }
                else
                {
                    V_IHarvest_Actee iHarvestActee = FindHarvestActee();
                    if (iHarvestActee != null)
                    {
                        // The resource is only taken if the slot is won at this priority;
                        // otherwise the search repeats on the next update.
                        if(superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted))
                        {
                            objectWalkerAnimated.MoveTo(iHarvestActee.GetPosition(), HARVEST_RANGE, harvestAlternativePositions, OnArrivedAtHarvestActee, OnInterruptedMovementToHarvestActee);
                            state = State.MovingToHarvestActee;
                            this.iharvestActee = iHarvestActee;

                            // Subscribed so that the trip or the harvest stops when the resource's
                            // payload is depleted.
                            this.iharvestActee.OnPayloadDepleted += OnPayloadDepleted;
                        }          
                    }
                    else
                    {
                        
                    }
                }
                  
                break;

            case State.MovingToHarvestActee:
                break;
            case State.HarvestingHarvestActee:

                // Runs on every update while harvesting: the animation plays facing the resource,
                // and the resource receives deltaTime together with OnHarvestComplete as the
                // callback for finished harvests.
                unitAnimation.PlayAnim(UnitAnimTypeDefault.MinionAttack, (iharvestActee.GetPosition() - objectWalkerAnimated.GetPosition()), 1.5f);
                iharvestActee.HarvestUpdate(this, deltaTime, OnHarvestComplete);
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
        switch (state)
        {
            case State.MovingToHarvestActee:
                objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToHarvestActee);
                ClearHarvestActee();
                break;
            case State.HarvestingHarvestActee:
                ClearHarvestActee();
                break;
        }
    }

    private void OnInterruptedMovementToHarvestActee(Vector3 pos)
    {
        ClearHarvestActee();
    }

    private void OnArrivedAtHarvestActee(Vector3 pos)
    {
        // The harvesting itself happens in Update; arrival only switches the state and idles the
        // walk animation.
        state = State.HarvestingHarvestActee;
        objectWalkerAnimated.PlayAnimIdle();
    }

    private void OnPayloadDepleted(object sender, EventArgs e)
    {
        // Ignores events from any resource other than the current one, and does nothing if the
        // harvester has already gone back to searching.
        if (sender == iharvestActee)
        {
            if (state == State.MovingToHarvestActee || state == State.HarvestingHarvestActee)
            {
                switch (state)
                {
                    case State.MovingToHarvestActee:
                        objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToHarvestActee);
                        ClearHarvestActee();
                        break;
                    case State.HarvestingHarvestActee:
                        ClearHarvestActee();                      
                        break;
                }
            }
        }
    }

    private void OnHarvestComplete(V_ItemType[] payload)
    {

        List<V_ItemType> payloadList = new List<V_ItemType>(payload);

        foreach (V_ItemType itemType in payloadList)
        {


            // Each item goes into the inventory if it fits; an item that does not is dropped at
            // the harvester's position as a world bundle and slid off in a random direction, with
            // 20f and -20 passed to the slide logic. For example, with room for 2 and a payload of
            // 3, the third item lands on the ground.
            if (inventory.TryAddItem(itemType))
            {

            }
            else
            {
                V_ItemBundle itemBundle = itemType.DropOnWorld(objectWalkerAnimated.GetPosition());
                V_Object worldIOB = V_Object.CreateWorldItemBundle(itemBundle);

                V_ObjectLogic_VectorIncreaser.AddLogic_SlideDir(worldIOB, MyUtils.GetRandomDir(), 20f, -20);
            }



        }

        // A full inventory ends the harvest. Otherwise the resource is released only if it is
        // depleted; if not, the state stays HarvestingHarvestActee and Update keeps harvesting.
        if (inventory.IsFull())
        {
            ClearHarvestActee();
        }
        else
        {
            TestIfHarvestActeeDepleted();
        }


    }


    private void ClearHarvestActee()
    {
        switch (state)
        {
            case State.LookingForHarvestActee:
                break;
            case State.MovingToHarvestActee:
            case State.HarvestingHarvestActee:
                // Used by both busy states: idles the animation, releases the slot if this logic
                // still owns it, and unsubscribes before dropping the reference.
                objectWalkerAnimated.PlayAnimIdle();
                superLogic.ClearSuperLogicIfMatches(this);

                iharvestActee.OnPayloadDepleted -= OnPayloadDepleted;
                iharvestActee = null;
                state = State.LookingForHarvestActee;
                break;

        }
    }

    private void TestIfHarvestActeeDepleted()
    {
        if (iharvestActee.IsDepleted())
        {
            ClearHarvestActee();
        }
    }



    private V_IHarvest_Actee FindHarvestActee()
    {
        Vector3 pos = objectWalkerAnimated.GetPosition();
        // Only static objects within findHarvestActeeDistance are considered, and depleted
        // resources are skipped.
        List<V_Object> objectList = V_Object.GetList(pos, findHarvestActeeDistance, QuadrantSystem.Single.Type.Static);
        V_IHarvest_Actee closestActee = null;
        foreach (V_Object vObject in objectList)
        {
            V_IHarvest_Actee harvestActee = vObject.GetLogic<V_IHarvest_Actee>();
            if (harvestActee != null && !harvestActee.IsDepleted())
            {
                if (closestActee == null)
                {
                    closestActee = harvestActee;
                }
                else
                {
                    // The strict comparison keeps the earlier of two equally distant resources;
                    // null is returned when none qualifies.
                    if (Vector3.Distance(pos, harvestActee.GetPosition()) < Vector3.Distance(pos, closestActee.GetPosition()))
                    {
                        closestActee = harvestActee;
                    }
                }
            }
        }
        return closestActee;
    }



    /// <summary>
    /// Removes the subscription so that a resource depleted after this harvester is gone does not
    /// call back into it.
    /// </summary>
    public void DestroySelf()
    {
        if(iharvestActee != null)
        {
            iharvestActee.OnPayloadDepleted -= OnPayloadDepleted;
        }      
    }

    private enum State
    {
        LookingForHarvestActee,        
        MovingToHarvestActee,
        HarvestingHarvestActee,
    }



}
