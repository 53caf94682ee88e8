/*
 * Makes a walker wander between positions supplied by a delegate, pausing between legs. In Idle it
 * plays the idle animation and counts down a wait timer. When the timer runs out it fetches the
 * next position and hands the move to the walker at speed 5. The walker's arrival and interruption
 * callbacks both reset the timer and return to Idle. The state machine only advances while this
 * logic is the active super logic, because the inactive update does nothing.
 */
using System;
using UnityEngine;
using static V_IObjectWalker_Class;
using V_AnimationSystem;

public class V_ObjectLogic_RoamPositions : V_IObjectActiveLogic, V_IObjectLogic {

    //VARIABLES
    private V_Object objectParent;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private Func<Vector3> GetNextPosition;
    private Func<float> GetWaitTimer;
    private Vector3 moveToPosition;
    private float waitTimer;
    private State state;

    public V_ObjectLogic_RoamPositions(V_Object objectParent, V_ObjectWalkerAnimated objectWalkerAnimated, V_UnitAnimation unitAnimation, Func<Vector3> GetNextPosition, Func<float> GetWaitTimer) {
        this.objectParent = objectParent;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.GetNextPosition = GetNextPosition;
        this.GetWaitTimer = GetWaitTimer;
        state = State.Idle;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void Update(float deltaTime) {
        switch (state) {
            case State.Idle:
                objectWalkerAnimated.PlayAnimIdle();
                // waitTimer starts at its default of 0, so the first idle update picks a position
                // at once.
                waitTimer -= deltaTime;
                if (waitTimer <= 0) {
                    moveToPosition = GetNextPosition();
                    state = State.Moving;
                    objectWalkerAnimated.MoveTo(moveToPosition, 5f, null, OnArrivedAtRoamPosition, OnInterruptedMovementToRoamPosition);
                }
                break;
            case State.Moving:
                // The walker drives movement in this state, and only its callbacks bring the logic
                // back to Idle.
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        
    }

    private void OnArrivedAtRoamPosition(Vector3 pos) {
        waitTimer = GetWaitTimer();
        state = State.Idle;
    }

    /// <summary>
    /// An interrupted leg is handled exactly like an arrival: the wait timer is drawn again and the
    /// next leg starts after it.
    /// </summary>
    private void OnInterruptedMovementToRoamPosition(Vector3 pos) {
        waitTimer = GetWaitTimer();
        state = State.Idle;
    }


    //STRUCTS/CLASSES/ENUMS
    private enum State {
        Idle,
        Moving,
    }
}
