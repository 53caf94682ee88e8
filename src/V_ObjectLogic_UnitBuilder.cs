/*
 * Drives a worker that waits until its inventory is full, walks to the nearest construction site
 * that can use those items, and spends them one per animation cycle. Update only acts in
 * WaitingForInventory. Once it claims the super logic slot, control passes to the walker's arrival
 * and interrupt callbacks and then to the animation completion callback. Trips and builds end
 * through ClearConstructionObject, which releases the slot, removes the site's OnDestroySelf
 * subscription and returns to waiting. SetInactive stops Update from doing anything until
 * SetActive is called.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_UnitBuilder : V_IObjectActiveLogic, V_IActiveInactive, V_IDestroySelf
{

    /// <summary>
    /// Distance from the site at which the walker counts as arrived and construction starts.
    /// </summary>
    private const float CONSTRUCTION_RANGE = 15f;

    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_Inventory inventory;
    private V_IConstruction_Actor constructionActor;
    private State state;
    private bool active;

    /// <summary>
    /// Set while moving to or building on a site; its OnDestroySelf subscription is held while this
    /// field is set.
    /// </summary>
    private V_Object constructionObject;


            
    public V_ObjectLogic_UnitBuilder(V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_Inventory inventory, V_IConstruction_Actor constructionActor, V_ISuperLogic superLogic, int superLogicPriority)
    {
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.inventory = inventory;
        this.constructionActor = constructionActor;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;

        state = State.WaitingForInventory;
        active = true;
    }



    public void Update(float deltaTime)
    {
        if (!active)
        {
            return;
        }

        switch (state)
        {
            


            case State.WaitingForInventory:
                // Only a full inventory starts a trip. The search covers 200 units around the
                // worker, considers sites for the team from Team.GetEvil, and passes the inventory
                // along. The local variable shadows the field until the slot is won.
                if (inventory.IsFull())
                {                  
                    //inventory is full, look for construction site
                    V_Object constructionObject = V_IConstruction_Actee_Class.GetClosest(objectWalkerAnimated.GetPosition(), 200f, Team.GetEvil(), inventory);

                    // The site is only taken if the slot is won at this priority; otherwise the
                    // check repeats on the next update while the inventory stays full.
                    if(constructionObject !=null && superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted))
                    {
                        this.constructionObject = constructionObject;
                        
                        state = State.MovingToBuildingConstruction;
                        objectWalkerAnimated.MoveTo(constructionObject.GetPosition(), CONSTRUCTION_RANGE, null, OnArrivedAtConstructionObject, OnInterruptedMovementToConstructionObject);

                        // Watches for the site being destroyed so that a trip or build in progress
                        // is abandoned.
                        constructionObject.OnDestroySelf += ConstructionObject_OnDestroySelf;

                    }

                }
                
                
                break;



            case State.MovingToBuildingConstruction:
                //moving
                break;
            case State.Constructing:
                //constructing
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

    public void SetActive()
    {
        active = true;
    }

    public void SetInactive()
    {
        active = false;
    }

    private void ClearConstructionObject()
    {
        switch (state)
        {
            case State.WaitingForInventory:
                break;
            case State.MovingToBuildingConstruction:
            case State.Constructing:
                // Shared by both busy states: idles the animation, releases the slot if this logic
                // still owns it, and unsubscribes before dropping the reference.
                objectWalkerAnimated.PlayAnimIdle();
                superLogic.ClearSuperLogicIfMatches(this);
                constructionObject.OnDestroySelf -= ConstructionObject_OnDestroySelf;
                constructionObject = null;
                state = State.WaitingForInventory;
                break;

        }
    }

    private void OnSuperLogicInterrupted()     
    {

        switch (state)
        {
            case State.MovingToBuildingConstruction:
               // The walk that was started with OnInterruptedMovementToConstructionObject as its
               // interrupt callback is stopped before the site is cleared.
               objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToConstructionObject);
                ClearConstructionObject();
                break;
            case State.Constructing:
                ClearConstructionObject();
                break;
        }
    }
    private void OnInterruptedMovementToConstructionObject(Vector3 pos)
    {       
        ClearConstructionObject();       
    }

    private void OnArrivedAtConstructionObject(Vector3 pos)
    {      
        state = State.Constructing;
        // Starts the first build cycle facing the site; each completion re-enters
        // OnAnimConstructionComplete.
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, (constructionObject.GetPosition() - objectWalkerAnimated.GetPosition()), 1f, OnAnimConstructionComplete);
    }

    private void OnAnimConstructionComplete(V_AnimationSystem.UnitAnim unitAnim)
    {

        V_IConstruction_Actee vIConstruction_Actee = constructionObject.GetLogic<V_IConstruction_Actee>();
        // Asks the site which carried item it can take; V_ItemType.NULL means none of the carried
        // items is usable.
        V_ItemType addProgressItemType = vIConstruction_Actee.GetTypeCanAddProgressFromInventory(inventory);

        if(addProgressItemType == V_ItemType.NULL)
        {
            ClearConstructionObject();
        }
        else
        {
            // One cycle spends one item: progress is added for that type, and the same type is
            // removed from the inventory.
            vIConstruction_Actee.AddProgress(constructionActor, addProgressItemType);
            inventory.TryRemoveItem(addProgressItemType);
        }
        
        // The loop continues only while the site is incomplete, the inventory still holds
        // something, and the site can take another carried item; any other outcome releases the
        // site. For example, with 3 usable items and a site that stays incomplete, the animation
        // plays 3 times before the empty inventory ends it.
        if (vIConstruction_Actee.IsComplete())
        {
            ClearConstructionObject();
        }
        else if(inventory.IsEmpty())
        {
            ClearConstructionObject();
        }
        else if (vIConstruction_Actee.CanAddProgressFromInventory(inventory))
        {
            unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, (constructionObject.GetPosition() - objectWalkerAnimated.GetPosition()), 1f, OnAnimConstructionComplete);
        }
        else
        {
            ClearConstructionObject();
        }
        
    }

    private void ConstructionObject_OnDestroySelf(object sender, EventArgs e)
    {
        // Only the site currently targeted matters; the sender is compared by reference.
        if(sender == (object)constructionObject)
        {
            if(state == State.MovingToBuildingConstruction)
            {
                objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToConstructionObject);
            }
            ClearConstructionObject();
        }
    }

    /// <summary>
    /// Drops the subscription so that a site destroyed after this worker is gone does not call back
    /// into it.
    /// </summary>
    public void DestroySelf()
    {
        if(constructionObject != null)
        {
            constructionObject.OnDestroySelf -= ConstructionObject_OnDestroySelf;
        }
    }

    private enum State
    {
        WaitingForInventory,
        MovingToBuildingConstruction,
        Constructing,
    }


}
