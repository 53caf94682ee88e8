/*
 * Makes a unit wander between positions. When idle it plays the idle animation and waits out a
 * timer, then asks GetNextPosition for a destination, tells the walker to go there and switches to
 * Moving. While moving it plays the walk animation, checks for arrival and rechecks every half
 * second until the unit is within 5 units. Arrival, or the walker's success callback, starts a new
 * wait from GetWaitTimer.
 */
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using V_AnimationSystem;
using static MyUtils;

public class V_ObjectLogic_RoamPositions_Old : V_IObjectActiveLogic {

    private enum State {
        Idle,
        Moving,
    }

    private V_Object objectParent;
    private V_IObjectWalker objectWalker;
    private DelVector3 GetNextPosition;
    private DelFloat GetWaitTimer;
    private V_UnitAnimation unitAnimation;

    private Vector3 moveToPosition;
    private float waitTimer;
    private State state;

    public V_ObjectLogic_RoamPositions_Old(V_Object objectParent, V_IObjectWalker objectWalker, V_UnitAnimation unitAnimation, DelVector3 GetNextPosition, DelFloat GetWaitTimer) {
        this.objectParent = objectParent;
        this.objectWalker = objectWalker;
        this.unitAnimation = unitAnimation;
        this.GetNextPosition = GetNextPosition;
        this.GetWaitTimer = GetWaitTimer;
        // waitTimer starts at 0, so the first Update already picks a destination.
        state = State.Idle;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void Update(float deltaTime) {
        switch (state) {
            case State.Idle:
                unitAnimation.PlayAnim(UnitAnimTypeDefault.Idle, objectWalker.GetLastMoveDir());
                waitTimer -= deltaTime;
                if (waitTimer <= 0f) {
                    // Idle, try move
                    moveToPosition = GetNextPosition();
                    objectWalker.MoveTo(moveToPosition, (Vector3 vec) => {
                        // On Success
                        waitTimer = GetWaitTimer();
                        state = State.Idle;
                    }, (Vector3 vec) => {
                        // On fail
                        state = State.Idle;
                    });
                    state = State.Moving;
                }
                break;
            case State.Moving:
                // waitTimer is still at or below 0 on entry, so the first Moving update checks
                // arrival; a miss retries every 0.5 s.
                waitTimer -= deltaTime;
                unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, objectWalker.GetLastMoveDir());
                if (waitTimer <= 0f) {
                    // Arrive
                    if (Vector3.Distance(objectWalker.GetPosition(), moveToPosition) < 5f) {
                        waitTimer = GetWaitTimer();
                        state = State.Idle;
                    } else {
                        waitTimer = 0.5f;
                    }
                }
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// No body: the unit does not roam while another logic is in control.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

}
