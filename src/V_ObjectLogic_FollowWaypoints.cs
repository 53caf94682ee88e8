/*
 * Walks the object through a fixed list of waypoints in order, waiting a per-waypoint time after
 * each arrival. The constructor pops the first waypoint and starts moving at once. The walker's
 * callbacks then drive the state: arrival switches to Idle, where the wait counts down before the
 * next waypoint is popped; an interruption switches to TemporaryIdle, which retries the same
 * target after 0.5. SetInactive makes every update entry point return immediately. While another
 * logic holds the super logic, nothing advances.
 */
using System.Collections.Generic;
using UnityEngine;


/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_FollowWaypoints : V_IObjectActiveLogic, V_IActiveInactive
{

    /// <summary>
    /// Moving has no per-frame work; only the walker callbacks leave it.
    /// </summary>
    private enum State
    {
        Idle,
        Moving,
        TemporaryIdle,
    }

    private V_Object objectParent;
    private bool active;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private List<Vector3> waypointList;
    /// <summary>
    /// Holds one wait time per waypoint, and it is consumed in step with waypointList, so it must
    /// have at least as many entries.
    /// </summary>
    private List<float> waitTimerList;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;

    private Vector3 moveToPosition;
    private float waitTimer;
    private float waitTimerTemp;

    private State state;


    public V_ObjectLogic_FollowWaypoints(V_Object objectParent, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, List<Vector3> waypointList, List<float> waitTimerList = null) {
        active = true;
        this.objectParent = objectParent;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        // The waypoints are copied because RemoveAt consumes them. A supplied waitTimerList is
        // stored as given, so the caller's list is emptied as waypoints are reached.
        this.waypointList = new List<Vector3>(waypointList);
        if (waitTimerList == null)
        {
            // When no wait times are given, builds one 0 per waypoint, so the object moves on
            // right after each arrival.
            waitTimerList = new List<float>();
            foreach (Vector3 waypoint in waypointList)
            {
                waitTimerList.Add(0f);
            }
        }
        this.waitTimerList = waitTimerList;

        // With an empty list, GetNextWaypoint changes nothing, and MoveTo is still called with the
        // default zero moveToPosition.
        GetNextWaypoint();
        MoveToNextWaypoint();
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }

    public void Update(float deltaTime) {
        if (!active) return;

        switch (state)
        {
            case State.Idle:
                // Use Idle animation if no movement is taking place
                objectWalkerAnimated.PlayAnimIdleIfWalking();
                // Waiting for new Waypoint
                waitTimer -= deltaTime;
                // waitTimer was loaded when heading to the waypoint just reached; with times [2,
                // 0] for waypoints A and B, the object waits 2 at A, then leaves for B.
                if (waitTimer <= 0f)
                {
                    if (waypointList.Count > 0)
                    {
                        GetNextWaypoint();
                        MoveToNextWaypoint();
                    }
                    else
                    {
                        // No more waypoints
                        waitTimer += 10f;
                    }
                }
                break;
            case State.Moving:
                // Moving State Logic handled by Walker Script
                break;
            case State.TemporaryIdle:
                // This is the state after movement was interrupted for some reason
                waitTimerTemp -= deltaTime;
                if (waitTimerTemp <= 0f)
                {
                    // Retries the same moveToPosition; no new waypoint is popped.
                    MoveToNextWaypoint();
                }
                break;
        }

    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        if (!active) return;
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        // Does no work, so the route is paused while another logic is in control.
        if (!active) return;
    }

    private void GetNextWaypoint() {
        if (waypointList.Count > 0)
        {
            moveToPosition = waypointList[0];
            waypointList.RemoveAt(0);
            waitTimer = waitTimerList[0];
            waitTimerList.RemoveAt(0);
        }
    }
    
    private void MoveToNextWaypoint() {
        // Move to position
        state = State.Moving;
        // Passes 5f to MoveTo and registers both callbacks, which are the only ways out of Moving.
        objectWalkerAnimated.MoveTo(moveToPosition, 5f, null, OnArrivedAtWaypoint, OnInterruptedMovementToWaypoint);
    }

    private void OnArrivedAtWaypoint(Vector3 pos) {
        // Arrived at waypoint
        state = State.Idle;
    }

    private void OnInterruptedMovementToWaypoint(Vector3 pos) {
        // Interrupted movement, continue movement after wait timer
        waitTimerTemp = .5f;
        state = State.TemporaryIdle;
    }

    public string DebugText() {
        return state.ToString();
    }

}
