/*
 * Moves a position along paths built by a supplied function and ends each move through one of two
 * callbacks, arrival or interruption. MoveTo stores the target and callbacks, StartMove builds the
 * path through SetPath, and Update walks it each frame until TryArrive or StopMoving ends the
 * move. SetGetPathVectorList has to be called before any move, since SetPath calls that function
 * without a null check. Both ways of ending a move raise OnStopMoving first and clear both stored
 * callbacks before invoking the one they keep, so that callback can start a new move without
 * losing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walker that follows a list of points from GetPathVectorList, moving speed units a second
/// toward the next point. An empty list means the target cannot be reached: the move ends as
/// interrupted.
/// </summary>
public class V_ObjectWalker_Vector : V_IObjectWalker {

    /// <summary>
    /// Arrival radius used by the three-argument MoveTo; TryArrive uses a fifth of it, 1 unit, for
    /// the last hop to a free spot.
    /// </summary>
    private const float FINAL_PATH_MAX_DISTANCE_DEFAULT = 5f;

    public event Action OnStartMoving;
    public event Action OnStopMoving;

    /// <summary>
    /// These callbacks belong to the current move only and are cleared whenever a move ends or is
    /// replaced, so each stored callback runs at most once.
    /// </summary>
    private Action<Vector3> OnPathArrivedAtPosition;
    private Action<Vector3> OnPathMovementInterrupted;

    private Func<Vector3, Vector3, List<Vector3>> GetPathVectorList;
    private V_IUnitOverlapHandler unitOverlapHandler;
    private List<Vector3> pathVectorList;
    private int pathIndex;
    private float speed;
    private float finalPathMaxDistance;
    private Vector3 position;
    private Vector3 moveToPosition;
    /// <summary>
    /// Starts as (0, -1) and changes only when a step ends short of a waypoint, so landing exactly
    /// on a waypoint keeps the previous heading.
    /// </summary>
    private Vector3 lastMoveDir;
    private V_IObjectWalker_Class.AlternativePositions alternativePositions;
    /// <summary>
    /// Set only in follow mode; each time refreshTimer runs out, the path is rebuilt toward the
    /// function's latest value.
    /// </summary>
    private Func<Vector3> GetMoveToPositionFunc;
    private float refreshTimer;
    private float refreshTimerMax;
    private bool moving;

    public V_ObjectWalker_Vector(Vector3 position, float speed) {
        this.position = position;
        this.speed = speed;
        moveToPosition = position;
        lastMoveDir = new Vector3(0, -1);
    }

    public void SetGetPathVectorList(Func<Vector3, Vector3, List<Vector3>> GetPathVectorList) {
        this.GetPathVectorList = GetPathVectorList;
    }

    public void Update(float deltaTime) {
        if (!moving) return;

        // The frame's travel budget is spent across as many waypoints as it reaches: with speed 10
        // and deltaTime 0.1 the budget is 1, a waypoint 0.4 away is landed on, and the remaining
        // 0.6 goes toward the next one.
        float moveDistance = speed * deltaTime;
        while (moving && moveDistance > 0f && pathIndex < pathVectorList.Count) {
            Vector3 waypoint = pathVectorList[pathIndex];
            Vector3 toWaypoint = waypoint - position;
            // Distance is measured in x and y only, and z keeps its value, so a difference in
            // depth never uses up travel.
            toWaypoint.z = 0f;
            float distance = toWaypoint.magnitude;
            if (distance <= moveDistance) {
                position = new Vector3(waypoint.x, waypoint.y, position.z);
                moveDistance -= distance;
                pathIndex++;
            } else {
                lastMoveDir = toWaypoint / distance;
                position += lastMoveDir * moveDistance;
                moveDistance = 0f;
            }
        }

        // Arrival counts once the path is used up or the walker is inside finalPathMaxDistance of
        // the target, so with the default of 5 it can stop up to 5 units short.
        if (moving && (pathIndex >= pathVectorList.Count || Vector3.Distance(position, moveToPosition) < finalPathMaxDistance)) {
            TryArrive();
        }

        if (moving && GetMoveToPositionFunc != null) {
            refreshTimer -= deltaTime;
            if (refreshTimer <= 0f) {
                // Adding instead of resetting keeps the refresh cadence steady when a frame
                // overshoots the timer.
                refreshTimer += refreshTimerMax;
                SetPath(GetMoveToPositionFunc());
            }
        }
    }

    /// <summary>
    /// At a spot the overlap handler refuses, the walker moves once more to a free spot around it.
    /// </summary>
    private void TryArrive() {
        // The redirect happens once per move: alternativePositions is cleared, so the next arrival
        // stops whatever the overlap handler says. With no handler, CanStopMoving is true and the
        // handler is never called.
        if (alternativePositions != null && !CanStopMoving() && unitOverlapHandler.TryGetValidPositionAround(moveToPosition, (position - moveToPosition).normalized, alternativePositions, out Vector3 validPosition)) {
            alternativePositions = null;
            GetMoveToPositionFunc = null;
            finalPathMaxDistance = FINAL_PATH_MAX_DISTANCE_DEFAULT / 5f;
            SetPath(validPosition);
            return;
        }
        moving = false;
        GetMoveToPositionFunc = null;
        OnStopMoving?.Invoke();
        // The callback is taken into a local and both fields cleared before it runs, so a MoveTo
        // made from inside it keeps its new callbacks.
        Action<Vector3> arrived = OnPathArrivedAtPosition;
        OnPathArrivedAtPosition = null;
        OnPathMovementInterrupted = null;
        arrived?.Invoke(position);
    }

    private void SetPath(Vector3 moveToPosition) {
        this.moveToPosition = moveToPosition;
        // Paths always start from the current position, so a refresh or redirect continues from
        // where the walker is.
        pathVectorList = GetPathVectorList(position, moveToPosition);
        pathIndex = 0;
        // StartMove sets moving before calling this, so an unreachable target fires the interrupt
        // callback of the new move and raises OnStopMoving.
        if (pathVectorList.Count == 0) StopMoving();
    }

    private bool CanStopMoving() {
        return unitOverlapHandler == null || unitOverlapHandler.CanStopMoving(position);
    }

    public void SetSpeed(float speed) {
        this.speed = speed;
    }

    public float GetSpeed() {
        return speed;
    }

    public bool IsMoving() {
        return moving;
    }

    public void SetIsMoving(bool isMoving) {
    }

    public bool IsStopped() {
        return !moving;
    }

    public Vector3 GetPosition() {
        return position;
    }

    public void SetPosition(Vector3 position) {
        this.position = position;
    }

    public Vector3 GetLastMoveDir() {
        return lastMoveDir;
    }

    public void SetLastMoveDir(Vector3 lastMoveDir) {
        this.lastMoveDir = lastMoveDir;
    }

    public Vector3 GetMovingToFinalPosition() {
        return moveToPosition;
    }

    /// <summary>
    /// Ends the move and calls its interrupt callback.
    /// </summary>
    public void StopMoving() {
        moving = false;
        GetMoveToPositionFunc = null;
        // Resetting the target makes GetMovingToFinalPosition report where the walker stopped.
        moveToPosition = position;
        OnStopMoving?.Invoke();
        Action<Vector3> interrupted = OnPathMovementInterrupted;
        OnPathArrivedAtPosition = null;
        OnPathMovementInterrupted = null;
        interrupted?.Invoke(position);
    }

    /// <summary>
    /// OnStopMoving still fires; only the interrupt callback is dropped.
    /// </summary>
    public void StopMovingIgnoreInterrupt() {
        OnPathMovementInterrupted = null;
        StopMoving();
    }

    public void StopMovingIgnoreInterruptIfMatches(Action<Vector3> OnPathMovementInterrupted) {
        if (this.OnPathMovementInterrupted == OnPathMovementInterrupted) {
            StopMovingIgnoreInterrupt();
        } else {
            // The walker stops either way; the match only decides whether the interrupt callback
            // runs.
            StopMoving();
        }
    }

    public void StopMovingIfOnPathArrivedAtPositionMatches(Action<Vector3> OnPathArrivedAtPosition) {
        if (this.OnPathArrivedAtPosition == OnPathArrivedAtPosition) StopMoving();
    }

    public void ClearCallbacksIfMatches(Action<Vector3> OnPathMovementInterrupted, Action<Vector3> OnPathArrivedAtPosition) {
        ClearOnPathMovementInterruptedIfMatches(OnPathMovementInterrupted);
        ClearOnPathArrivedAtPositionIfMatches(OnPathArrivedAtPosition);
    }

    public void ClearOnPathMovementInterruptedIfMatches(Action<Vector3> OnPathMovementInterrupted) {
        if (this.OnPathMovementInterrupted == OnPathMovementInterrupted) this.OnPathMovementInterrupted = null;
    }

    public void ClearOnPathArrivedAtPositionIfMatches(Action<Vector3> OnPathArrivedAtPosition) {
        if (this.OnPathArrivedAtPosition == OnPathArrivedAtPosition) this.OnPathArrivedAtPosition = null;
    }

    public bool IsOnPathArrivedAtPositionEqual(Action<Vector3> OnPathArrivedAtPosition) {
        return this.OnPathArrivedAtPosition == OnPathArrivedAtPosition;
    }

    /// <summary>
    /// Moves at once; the current path, if any, goes on from the new position.
    /// </summary>
    public void TeleportTo(Vector3 position) {
        this.position = position;
    }

    public bool TryStopMoving() {
        if (!CanStopMoving()) return false;
        StopMoving();
        return true;
    }

    public void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler) {
        this.unitOverlapHandler = unitOverlapHandler;
    }

    public void MoveTo(Vector3 moveToPosition, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        MoveTo(moveToPosition, FINAL_PATH_MAX_DISTANCE_DEFAULT, null, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition) {
        MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    /// <summary>
    /// A move started while moving interrupts the previous one first.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        // Replacing a running move fires only the old interrupt callback: OnStopMoving is not
        // raised, and StartMove does not raise OnStartMoving again.
        if (moving) {
            Action<Vector3> interrupted = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            interrupted?.Invoke(position);
        }
        GetMoveToPositionFunc = null;
        StartMove(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    public void MoveTo(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        MoveTo(GetMoveToPosition(), finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
        // Follow mode is kept only if the first move neither arrived at once nor found an empty
        // path.
        if (moving) {
            GetMoveToPositionFunc = GetMoveToPosition;
            refreshTimerMax = testMoveToPositionTimer;
            refreshTimer = testMoveToPositionTimer;
        }
    }

    private void StartMove(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        this.finalPathMaxDistance = finalPathMaxDistance;
        this.alternativePositions = alternativePositions;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;
        bool wasMoving = moving;
        moving = true;
        if (!wasMoving) OnStartMoving?.Invoke();
        SetPath(moveToPosition);
        // A target already within finalPathMaxDistance ends the move in this same call, before any
        // Update.
        if (moving && Vector3.Distance(position, moveToPosition) < finalPathMaxDistance) TryArrive();
    }
}
