/*
 * Takes a full inventory to the closest storage building and empties it there. While waiting it
 * checks inventory.IsFull(), asks GetClosestStorage for a target, and claims the super logic. It
 * then walks to that storage's first valid store position. On arrival, each completed animation
 * moves one item into the storage, and animations repeat until the inventory is empty. Emptying,
 * an interrupted walk or losing the super logic all reset through ResetActiveLogicStorage, which
 * idles the walker, releases the claim and resumes waiting for a full inventory.
 */
using System;
using UnityEngine;
using V_AnimationSystem;
using static V_IObjectWalker_Class;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_InventoryStorageDropOff : V_IObjectActiveLogic
{

    private enum State {
        WaitingForInventoryToBeFull,
        MovingToStorage,
        DroppingOffAtStorage,
    }

    
    private V_ObjectWalkerAnimated walkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_Inventory inventory;
    /// <summary>
    /// Returns null when no storage is available; Update then stays in its waiting state.
    /// </summary>
    private Func<Vector3, V_Inventory, V_ObjectLogic_BuildingStorage> GetClosestStorage;

    /// <summary>
    /// The storage in use from departure until reset; DropInventoryItem and the item transfer both
    /// read it.
    /// </summary>
    private V_ObjectLogic_BuildingStorage activeLogicStorage;
    private State state;

    public V_ObjectLogic_InventoryStorageDropOff(V_ObjectWalkerAnimated walkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_Inventory inventory, Func<Vector3, V_Inventory, V_ObjectLogic_BuildingStorage> GetClosestStorage, V_ISuperLogic superLogic, int superLogicPriority) {
        this.walkerAnimated = walkerAnimated;
        this.unitAnimation = unitAnimation;
        this.inventory = inventory;
        this.GetClosestStorage = GetClosestStorage;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        
        state = State.WaitingForInventoryToBeFull;
    }

    public void Update(float deltaTime) {
        switch (state) {
            case State.WaitingForInventoryToBeFull:
                if (inventory.IsFull()) {
                    V_ObjectLogic_BuildingStorage storage = GetClosestStorage(walkerAnimated.GetPosition(), inventory);
                    // The null test runs first, so the super logic is never claimed without a
                    // storage.
                    if (storage != null && superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted)) {
                        state = State.MovingToStorage;
                        System.Collections.Generic.List<Vector3> storePositionList = storage.GetValidStorePositionList();
                        // Walks to the first entry, so GetValidStorePositionList must not be empty
                        // here.
                        walkerAnimated.MoveTo(storePositionList[0], 5f, null, OnArrivedAtStorage, OnInterruptedMovementToStorage);
                        activeLogicStorage = storage;
                    }
                }
                break;
            case State.MovingToStorage:
                // Storage logic is in control
                break;
            case State.DroppingOffAtStorage:
                // Storage logic is in control
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        
    }

    private void OnArrivedAtStorage(Vector3 position) {
        state = State.DroppingOffAtStorage;
        DropInventoryItem();
    }

    private void OnInterruptedMovementToStorage(Vector3 position) {
        ResetActiveLogicStorage();
    }

    private void DropInventoryItem() {
        // Turns the animation toward the storage building's position, not toward the store
        // position walked to.
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, (activeLogicStorage.GetPosition() - walkerAnimated.GetPosition()).normalized, 1f, OnAnimComplete_DropItem, OnAnimComplete_Trigger, OnAnimInterrupted_DropItem);

    }

    private void OnAnimComplete_Trigger(string trigger) {
    }

    private void OnAnimComplete_DropItem(UnitAnim unitAnim) {
        // Moves one item per animation; with 3 items, three animations play before the reset.
        V_ItemBundle itemBundle = activeLogicStorage.AddAnySingleItemFromInventory(inventory);
        
        TestIfShouldKeepDroppingItems();
    }
    
    private void OnAnimInterrupted_DropItem(UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped) {
    }

    private void OnSuperLogicInterrupted() {
        ResetActiveLogicStorage();
    }

    private void TestIfShouldKeepDroppingItems()
    {
        // Checked after every transfer, so the loop stops as soon as the last item is stored.
        if (inventory.IsEmpty())
        {
            ResetActiveLogicStorage();
        }
        else
        {
            DropInventoryItem();
        }
    }


    /// <summary>
    /// Only the moving and dropping states are reset, so repeated calls while waiting do nothing.
    /// </summary>
    private void ResetActiveLogicStorage() {
        switch (state) {
            case State.DroppingOffAtStorage:
            case State.MovingToStorage:
                walkerAnimated.PlayAnimIdle();
                superLogic.ClearSuperLogicIfMatches(this);
                state = State.WaitingForInventoryToBeFull;
                break;
        }
    }

}
