/*
 * Picks up items lying in the world. In Waiting, once ShouldTryToGrabItem approves, it asks
 * GetItemObjectToGrab for a target near the walker and claims the super logic. It then walks to
 * the item and listens for that item's OnDestroySelf. On arrival it plays an animation toward the
 * item, and completion hands the item to GrabItem. If the item is destroyed, the walk is
 * interrupted or the super logic is lost, ResetActiveItemObject idles the walker, releases the
 * claim, unsubscribes and clears the target. DestroySelf only removes the item subscription.
 */
using System;
using UnityEngine;
using V_AnimationSystem;
using static V_IObjectWalker_Class;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_InventoryWorldGrab : V_IObjectActiveLogic, V_IDestroySelf
{

    private enum State {
        Waiting,
        MovingToPosition,
        GrabbingItemAtPosition,
    }

    private V_ObjectWalkerAnimated walkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_Inventory inventory;
    private Func<V_Inventory, bool> ShouldTryToGrabItem;
    private Func<Vector3, V_Inventory, V_Object> GetItemObjectToGrab;
    private Action<V_Object, V_Inventory> GrabItem;

    /// <summary>
    /// The target item, set by Update; ResetActiveItemObject clears it after unsubscribing.
    /// </summary>
    private V_Object itemObject;
    private State state;

    public V_ObjectLogic_InventoryWorldGrab(V_ObjectWalkerAnimated walkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_Inventory inventory, Func<V_Inventory, bool> ShouldTryToGrabItem, Func<Vector3, V_Inventory, V_Object> GetItemObjectToGrab, Action<V_Object, V_Inventory> GrabItem, V_ISuperLogic superLogic, int superLogicPriority) {
        this.walkerAnimated = walkerAnimated;
        this.unitAnimation = unitAnimation;
        this.inventory = inventory;
        this.ShouldTryToGrabItem = ShouldTryToGrabItem;
        this.GetItemObjectToGrab = GetItemObjectToGrab;
        this.GrabItem = GrabItem;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;

        state = State.Waiting;
    }
    
     
    public void Update(float deltaTime) {
        switch (state) {
            case State.Waiting:
                if (ShouldTryToGrabItem(inventory)) {
                    itemObject = GetItemObjectToGrab(walkerAnimated.GetPosition(), inventory);
                    // When the claim fails, the state stays Waiting with no subscription, and the
                    // next update asks for a target again.
                    if (itemObject != null && superLogic.TrySetSuperLogic(this, superLogicPriority, OnSuperLogicInterrupted)) {
                        walkerAnimated.MoveTo(itemObject.GetPosition(), 5f, null, OnArrivedAtPosition, OnInterruptedMovementToPosition);
                        state = State.MovingToPosition;
                        
                        // Subscribes only after a successful claim, matching
                        // ResetActiveItemObject, which unsubscribes only in the moving or grabbing
                        // states.
                        itemObject.OnDestroySelf += ItemObject_OnDestroySelf;
                    }
                }
                break;
            case State.MovingToPosition:
                break;
            case State.GrabbingItemAtPosition:
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    private void OnArrivedAtPosition(Vector3 position) {
        state = State.GrabbingItemAtPosition;
        GrabInventoryItem();
    }

    private void OnInterruptedMovementToPosition(Vector3 position) {
        ResetActiveItemObject();
    }

    private void GrabInventoryItem() {
        // Passes 2f rather than the 1f used by the drop-off logics.
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, (itemObject.GetPosition() - walkerAnimated.GetPosition()).normalized, 2f, OnAnimComplete_GrabItem, OnAnimComplete_Trigger, OnAnimInterrupted_GrabItem);
    }

    private void OnAnimComplete_Trigger(string trigger) {
    }

    private void OnAnimComplete_GrabItem(UnitAnim unitAnim) {
        // The item may be destroyed or the logic reset while the animation plays; then the state
        // is Waiting or itemObject is null and nothing is grabbed.
        if (state != State.GrabbingItemAtPosition || itemObject == null) return;
        GrabItem(itemObject, inventory);
        ResetActiveItemObject();
    }

    private void OnAnimInterrupted_GrabItem(UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped) {
    }

    private void OnSuperLogicInterrupted() {
        if (state == State.MovingToPosition) {
            // A walk is only stopped if one was started; the reset below then runs for both the
            // moving and grabbing states.
            walkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToPosition);
        }
        ResetActiveItemObject();
    }

    private void ResetActiveItemObject() {
        switch (state) {
            case State.MovingToPosition:
            case State.GrabbingItemAtPosition:
                walkerAnimated.PlayAnimIdle();
                superLogic.ClearSuperLogicIfMatches(this);
                state = State.Waiting;
                // Must come before nulling itemObject; the reverse order would make this line
                // throw a NullReferenceException.
                itemObject.OnDestroySelf -= ItemObject_OnDestroySelf;
                itemObject = null;
                break;
        }
    }

    private void ItemObject_OnDestroySelf(object sender, EventArgs e) {
        // Ignores destruction events from any object other than the current target.
        if (sender == itemObject) {
            if (state == State.MovingToPosition) {
                walkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToPosition);
            }
            ResetActiveItemObject();
        }
    }

    public void DestroySelf() {
        // Removes only the event subscription; the state and any super-logic claim are left as
        // they are.
        if (itemObject != null) {
            itemObject.OnDestroySelf -= ItemObject_OnDestroySelf;
        }
    }

}
