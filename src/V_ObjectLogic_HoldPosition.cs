/*
 * Keeps the object near holdPosition. While Idle it plays the idle animation each Update and,
 * whenever the cooldown reports ready, walks back if it has strayed maxDistance or more. Arrival
 * and interruption both return to Idle, so a failed return is retried at a later check.
 * SetHoldPosition cancels any current walk and zeroes the cooldown. UpdateAsSuperLogicInactive
 * does nothing, so position holding runs only while this logic is the active one.
 */
using UnityEngine;
using System;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_HoldPosition : V_IObjectActiveLogic
{

    private enum State
    {
        Idle,
        Moving,
    }

    private V_Object objectParent;

    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;

    private Vector3 holdPosition;
    private float maxDistance;
    private V_ICooldown cooldown;
    private State state;

    public V_ObjectLogic_HoldPosition(V_Object objectParent, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Vector3 holdPosition, float maxDistance) {
        this.objectParent = objectParent;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.holdPosition = holdPosition;
        this.maxDistance = maxDistance;

        // Created with 1f, so the distance test runs only when the cooldown fires rather than
        // every frame.
        cooldown = new V_ICooldown_Class(1f, true);
        state = State.Idle;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void Update(float deltaTime) {
        switch (state) {
            case State.Idle:
                objectWalkerAnimated.PlayAnimIdle();
                if (cooldown.TryUpdateAutoReset(deltaTime)) {
                    // Uses >=, so with maxDistance 3 a distance of exactly 3 already triggers a
                    // walk back.
                    if (Vector3.Distance(objectWalkerAnimated.GetPosition(), holdPosition) >= maxDistance) {
                        state = State.Moving;
                        objectWalkerAnimated.MoveTo(holdPosition, 5f, null, OnArrivedAtPosition, OnInterruptedMovementToPosition);
                    }
                }
                break;
            case State.Moving:
                
                break;
        }

    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        
    }

    public void SetHoldPosition(Vector3 holdPosition) {
        this.holdPosition = holdPosition;
        if (state == State.Moving) {
            // Stops the walk toward the old position matched by OnArrivedAtPosition, then goes
            // Idle, so the old target is abandoned.
            objectWalkerAnimated.StopMovingAndIgnoreInterruptIfOnPathArrivedMatches(OnArrivedAtPosition);
            state = State.Idle;
        }
        // Zeroing the cooldown makes the new position checked without waiting for a full period.
        cooldown.SetCooldown(0f);
    }

    private void OnArrivedAtPosition(Vector3 pos) {
        // Arrived at hold position
        state = State.Idle;
    }

    private void OnInterruptedMovementToPosition(Vector3 pos) {
        // Interrupted movement, continue
        state = State.Idle;
    }

    public string DebugText() {
        return state.ToString();
    }
}
