/*
 * Sends the object to a drop-off point and drops items there one animation at a time. In Waiting,
 * once ShouldGoToDropOffPosition approves, it computes the point from the current position and
 * claims the super logic at superLogicPriority. It then walks there. After arriving, each
 * completed animation calls DropItem and repeats while TestIfShouldContinueDroppingItems holds.
 * Finishing, an interrupted walk or losing the super logic all go through
 * ResetActiveDropOffPosition, which idles the walker, releases the claim and returns to Waiting.
 */
using System;
using UnityEngine;
using V_AnimationSystem;
using static V_IObjectWalker_Class;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_InventoryDropOff : V_IObjectActiveLogic
{

    private enum State {
        Waiting,
        MovingToPosition,
        DroppingOffAtPosition,
    }

    private V_ObjectWalkerAnimated walkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_Inventory inventory;
    private Func<V_Inventory, bool> ShouldGoToDropOffPosition;
    private Func<V_Inventory, bool> TestIfShouldContinueDroppingItems;
    /// <summary>
    /// Given the walker's current position and the inventory, returns where to walk.
    /// </summary>
    private Func<Vector3, V_Inventory, Vector3> GetDropOffPosition;
    private Action<Vector3, V_Inventory> DropItem;

    private Vector3 dropOffPosition;
    private State state;

    public V_ObjectLogic_InventoryDropOff(V_ObjectWalkerAnimated walkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_Inventory inventory, Func<V_Inventory, bool> ShouldGoToDropOffPosition, Func<V_Inventory, bool> TestIfShouldContinueDroppingItems, Func<Vector3, V_Inventory, Vector3> GetDropOffPosition, Action<Vector3, V_Inventory> DropItem, V_ISuperLogic superLogic, int superLogicPriority) {
        this.walkerAnimated = walkerAnimated;
        this.unitAnimation = unitAnimation;
        this.inventory = inventory;
        this.ShouldGoToDropOffPosition = ShouldGoToDropOffPosition;
        this.TestIfShouldContinueDroppingItems = TestIfShouldContinueDroppingItems;
        this.GetDropOffPosition = GetDropOffPosition;
        this.DropItem = DropItem;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;

        state = State.Waiting;
    }
    
     
    public void Update(float deltaTime) {
        switch (state) {
            case State.Waiting:
                if (ShouldGoToDropOffPosition(inventory)) {
                    // The point is computed before the claim; if TrySetSuperLogic fails, the state
                    // stays Waiting and the point is recomputed on a later update.
                    dropOffPosition = GetDropOffPosition(walkerAnimated.GetPosition(), inventory);
                    if (superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted)) {
                        walkerAnimated.MoveTo(dropOffPosition, 5f, null, OnArrivedAtPosition, OnInterruptedMovementToPosition);
                        // MovingToPosition and DroppingOffAtPosition do no per-frame work; the
                        // walker and animation callbacks drive them.
                        state = State.MovingToPosition;
                    }
                }
                break;
            case State.MovingToPosition:
                break;
            case State.DroppingOffAtPosition:
                break;


        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }
    
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    private void OnArrivedAtPosition(Vector3 position) {
        state = State.DroppingOffAtPosition;
        DropInventoryItem();
    }

    private void OnInterruptedMovementToPosition(Vector3 position) {
        ResetActiveDropOffPosition();
    }

    private void DropInventoryItem() {
        // Faces the drop-off point; if the walker stands exactly on it, normalized yields a zero
        // vector.
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, (dropOffPosition - walkerAnimated.GetPosition()).normalized, 1f, OnAnimComplete_DropItem, OnAnimComplete_Trigger, OnAnimInterrupted_DropItem);
    }

    private void OnAnimComplete_Trigger(string trigger) {
    }

    private void OnAnimComplete_DropItem(UnitAnim unitAnim) {
        // DropItem is given the walker's actual position, not dropOffPosition.
        DropItem(walkerAnimated.GetPosition(), inventory);
        if (TestIfShouldContinueDroppingItems(inventory)) {
            // Chains the next animation from this completion callback, so items drop one per
            // animation until the test fails.
            DropInventoryItem();
        }
        else {
            ResetActiveDropOffPosition();
        }
    }

    private void OnAnimInterrupted_DropItem(UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped) {
    }

    private void OnSuperLogicInterrupted() {
        ResetActiveDropOffPosition();
    }


    /// <summary>
    /// Acts only in the two active states, so calls arriving while already Waiting change nothing
    /// and do not release the super logic twice.
    /// </summary>
    private void ResetActiveDropOffPosition() {
        switch (state) {
            case State.DroppingOffAtPosition:
            case State.MovingToPosition:
                walkerAnimated.PlayAnimIdle();
                superLogic.ClearSuperLogicIfMatches(this);
                state = State.Waiting;
                break;
        }
    }

}
