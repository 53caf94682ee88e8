/*
 * Sends the raider to a fixed leave position and destroys it through the supplied callback. Update
 * does nothing, so all behaviour starts from a call to Leave and finishes in the walker's
 * callbacks.
 */
using System;
using UnityEngine;

/*
 * This logic tells the raider to move off the map and go away
 */
public class V_ObjectLogic_NinjaTycoon_Raider_Leave : V_IObjectActiveLogic {

    private V_Object parentObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private Vector3 leavePosition;
    private Action DestroyParentObject;

    public V_ObjectLogic_NinjaTycoon_Raider_Leave(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, Vector3 leavePosition, System.Action DestroyParentObject) {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.leavePosition = leavePosition;
        this.DestroyParentObject = DestroyParentObject;
    }

    public void Update(float deltaTime) {
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    public void Leave() {
        // Arrival and interruption lead to the same end, so the raider is removed whether or not
        // it reaches the leave position.
        objectWalkerAnimated.MoveTo(leavePosition, 5f, null, OnArrivedAtLeavePosition, OnInterruptedMovementToLeavePosition);
    }

    private void OnArrivedAtLeavePosition(Vector3 vec) {
        DestroyParentObject();
    }

    /// <summary>
    /// Destroys the raider even though it never reached the leave position.
    /// </summary>
    private void OnInterruptedMovementToLeavePosition(Vector3 vec) {
        DestroyParentObject();
    }

}
