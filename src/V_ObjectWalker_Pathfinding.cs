/*
 * Moves a position along waypoints produced by an asynchronous Seeker search. MoveTo first asks
 * the overlap handler whether one quadrant step toward the target is free, then starts a search
 * from the current position. OnPathComplete installs the result and picks the first waypoint.
 * Update steps toward the current waypoint, refuses steps into occupied space by stopping, and
 * advances waypoints until the list is exhausted, then runs the same arrival and single retarget
 * rules. SetFakePath installs waypoints directly without a search. The owner must call Update each
 * frame, since the constructor registers nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class V_ObjectWalker_Pathfinding : V_IObjectWalker, V_IDestroySelf {

    /// <summary>
    /// Default arrival threshold for the three-argument MoveTo; the retarget on arrival uses 5 / 5
    /// = 1.
    /// </summary>
    private const float FINAL_PATH_MAX_DISTANCE_DEFAULT = 5f;

    public event Action OnStartMoving;
    public event Action OnStopMoving;

    private Action<Vector3> OnPathArrivedAtPosition;
    private Action<Vector3> OnPathMovementInterrupted;

    private V_IUnitOverlapHandler unitOverlapHandler;
    private Path path;
    /// <summary>
    /// Distance at which the walker advances to the next waypoint. It is lowered to
    /// finalPathMaxDistance on the last waypoint and by single-target SetFakePath, and keeps that
    /// value for later paths.
    /// </summary>
    private float nextWaypointDistance = 10f;
    private int currentWaypoint = 0;
    private Seeker seeker;
    /// <summary>
    /// Set false while a Seeker search is pending, and true when it completes or movement stops.
    /// </summary>
    private bool canSearchNewPath;
    private float speed;
    private float finalPathMaxDistance;
    private Vector3 position;
    private Vector3 moveToPosition;
    private Vector3 lastMoveDir;
    private V_IObjectWalker_Class.AlternativePositions alternativePositions;
    private MoveToPositionRefresher moveToPositionRefresher;
    private bool moving;
    /// <summary>
    /// When true, arrival snaps the position exactly onto the target before callbacks run.
    /// </summary>
    private bool moveToExactFinalPosition;

    public V_ObjectWalker_Pathfinding(Vector3 position, float speed, Seeker seeker) {
        this.position = position;
        this.speed = speed;
        this.seeker = seeker;

        canSearchNewPath = true;
        this.moveToPosition = position;
        moving = false;

        unitOverlapHandler = null;
        alternativePositions = null;
        moveToPositionRefresher = null;

        OnDestroySelf += () => {
        };
    }

    public void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler) {
        this.unitOverlapHandler = unitOverlapHandler;
    }

    public void SetMoveToExactFinalPosition(bool moveToExactFinalPosition) {
        this.moveToExactFinalPosition = moveToExactFinalPosition;
    }

    private MyUtils.DelVoid OnDestroySelf;
    public void DestroySelf() {
        OnDestroySelf();
    }

    public void Update(float deltaTime) {
        // A null path means idle or waiting for a search result; moving can already be true while
        // waiting.
        if (path == null) {
        }
        else {
            if (currentWaypoint >= path.vectorPath.Count) {
                // Arrived.
                Path temp = path;
                // The path is cleared first so arrival handling runs only once for it.
                path = null;
                bool canStopMoving;
                if (CanStopMoving() || alternativePositions == null) {
                    canStopMoving = true; 
                } else {
                    // There are alternative positions and the pawn is overlapping someone else
                    bool foundValidPositionAround = unitOverlapHandler.TryGetValidPositionAround(moveToPosition, (position - moveToPosition).normalized, alternativePositions, out Vector3 validPositionAround);
                    if (foundValidPositionAround) {
                        this.alternativePositions = null;
                        // The new target is stored and a new path search toward it is started;
                        // movement resumes once OnPathComplete delivers the result.
                        this.finalPathMaxDistance = FINAL_PATH_MAX_DISTANCE_DEFAULT / 5f;
                        this.moveToPosition = validPositionAround;
                        this.moveToPositionRefresher = null;
                        seeker.CancelPath();
                        // The search starts from the current position. Until OnPathComplete
                        // delivers, path stays null and Update only moves again after that.
                        seeker.StartPath(position, moveToPosition, OnPathComplete);
                        canSearchNewPath = false;
                        canStopMoving = false;
                    } else {
                        canStopMoving = true;
                    }
                }

                if (canStopMoving) {
                    if (moveToExactFinalPosition) {
                        this.position = moveToPosition;
                    }
                    ArrivedAtPosition();
                }
            } else {
                // Movement is kept in the XY plane by zeroing z before normalizing. With speed 20
                // and deltaTime 0.05, the step is 1 unit.
                Vector3 waypoint = path.vectorPath[currentWaypoint];
                Vector3 prevPosition = position;
                this.lastMoveDir = waypoint - position;
                this.lastMoveDir.z = 0f;
                lastMoveDir.Normalize();
                Vector3 newPosition = position + lastMoveDir * (speed * deltaTime);
                // A step into an occupied position stops the walker, firing its interruption
                // callback, and returns early, so the refresh check is skipped that frame.
                if (OverlapSystem.IsPositionEmpty(newPosition)) {
                    position = newPosition;
                } else {
                    StopMoving();
                    return;
                }

                // On the last waypoint, the advance radius becomes the arrival threshold, so
                // arrival uses the caller's distance.
                if (currentWaypoint + 1 >= path.vectorPath.Count) {
                    this.nextWaypointDistance = finalPathMaxDistance;
                }

                float distanceToWaypoint = GetDistance(position, waypoint);
                float distanceFromPrevPointToEndTarget = GetDistance(prevPosition, waypoint);
                // Also advances when the step moved away from the waypoint, i.e. overshot it. For
                // example, with radius 0.5 and the waypoint at x = 10, a step from 9.8 to 10.8
                // leaves 0.8, which is farther than the previous 0.2, so the index still
                // increments.
                if (distanceToWaypoint < nextWaypointDistance || distanceFromPrevPointToEndTarget < distanceToWaypoint) {
                    currentWaypoint++;
                }
            }
        }

        // Repath out
        if (IsMoving() && moveToPositionRefresher != null && moveToPositionRefresher.ShouldRefreshMoveToPosition(deltaTime)) {
            // The interruption callback is detached so MoveTo does not fire it, then passed back.
            // MoveTo cancels and restarts the search but leaves the path field alone, so the old
            // path keeps being followed until the new result arrives.
            Action<Vector3> temp = OnPathMovementInterrupted;
            OnPathMovementInterrupted = null;
            MoveTo(moveToPositionRefresher.GetMoveToPosition(), finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, temp);
        }
    }

    /// <summary>
    /// Both callbacks are cleared before the arrival callback runs, so it may start a new move
    /// safely. The interruption callback is dropped unused.
    /// </summary>
    private void ArrivedAtPosition() {
        // Arrived at final position
        moving = false;
        moveToPositionRefresher = null;
        if (OnStopMoving != null) OnStopMoving();
        Action<Vector3> temp = OnPathArrivedAtPosition;
        OnPathArrivedAtPosition = null;
        OnPathMovementInterrupted = null;
        if (temp != null) temp(GetPosition());
    }

    /// <summary>
    /// Every delivered path restarts at waypoint 0 unless the turn test below skips it.
    /// </summary>
    private void OnPathComplete(Path p) {
        path = p;
        currentWaypoint = 0;

        // Improve waypoint (avoid 180 degree turns)
        if (path.vectorPath.Count >= 2) {
            Vector3 moveDirToFirstWaypoint = (path.vectorPath[0] - position).normalized;
            Vector3 moveDirFirstToSecondWaypoint = (path.vectorPath[1] - position).normalized;
            float angleToFirstWaypoint = Mathf.Atan2(moveDirToFirstWaypoint.y, moveDirToFirstWaypoint.x) * Mathf.Rad2Deg;
            float angleToSecondWaypoint = Mathf.Atan2(moveDirFirstToSecondWaypoint.y, moveDirFirstToSecondWaypoint.x) * Mathf.Rad2Deg;
            if (Mathf.Abs(angleToFirstWaypoint) + Mathf.Abs(angleToSecondWaypoint) >= 120f) {
                currentWaypoint = 1;
            }
        }

        if (path.vectorPath.Count > 0) {
        }
        // Marks the search as finished.
        canSearchNewPath = true;
    }

    /// <summary>
    /// After the jump, the current waypoint moves forward to the nearest one at or after the
    /// current index, never backward. For example, from index 2, if waypoint 4 is closest, the
    /// walker resumes at 4.
    /// </summary>
    public void TeleportTo(Vector3 position) {
        this.position = position;

        // Improve Waypoint (Make sure moves to position instead of backwards to pervious waypoint)
        if (path != null && path.vectorPath.Count > currentWaypoint) {
            int closestWaypointIndex = currentWaypoint;
            float closestWaypointDistance = Vector3.Distance(position, path.vectorPath[closestWaypointIndex]);
            for (int i = currentWaypoint + 1; i < path.vectorPath.Count; i++) {
                float testWaypointDistance = Vector3.Distance(position, path.vectorPath[i]);
                if (testWaypointDistance < closestWaypointDistance) {
                    closestWaypointIndex = i;
                    closestWaypointDistance = Vector3.Distance(position, path.vectorPath[closestWaypointIndex]);
                }
            }
            currentWaypoint = closestWaypointIndex;
        }
    }

    /// <summary>
    /// Two copies of the target form a two-entry path, so the final-waypoint logic applies. The
    /// advance radius is set only after the inner call, which may already have reported arrival.
    /// </summary>
    public void SetFakePath(Vector3 targetPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted = null) {
        List<Vector3> vectorPath = new List<Vector3>();
        vectorPath.Add(targetPosition);
        vectorPath.Add(targetPosition);
        SetFakePath(vectorPath, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
        this.nextWaypointDistance = finalPathMaxDistance;
    }

    /// <summary>
    /// vectorPath must hold at least one point; an empty list makes the index -1 and throws. Unlike
    /// MoveTo, no overlap probe is made and no search starts.
    /// </summary>
    public void SetFakePath(List<Vector3> vectorPath, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted = null) {
        if (IsMoving()) {
            // Was already moving - interrupt
            Action<Vector3> temp = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            if (temp != null) temp(GetPosition());
        }
        this.moveToPosition = vectorPath[vectorPath.Count - 1];
        this.finalPathMaxDistance = finalPathMaxDistance;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;
        this.alternativePositions = alternativePositions;


        lastMoveDir = (moveToPosition - position).normalized;
        Vector3 checkCanMoveToPosition = position + lastMoveDir * OverlapSystem.quadrantSize;
        moving = true;
        path = new ABPath();
        path.vectorPath = vectorPath;
        currentWaypoint = 0;
        canSearchNewPath = true;
        // moving was just set true, so OnStartMoving always fires here.
        if (moving) {
            if (OnStartMoving != null) OnStartMoving();
        }
        // A target already within the threshold completes at once, so OnStartMoving and
        // OnStopMoving both fire within this call.
        if (GetDistance(position, moveToPosition) < finalPathMaxDistance) {
            // Close Enough
            ArrivedAtPosition();
        }
    }


    #region Public API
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
        // Not supported
    }

    public bool IsStopped() {
        // A search still running in the seeker counts as not stopped, even when moving is false.
        return !IsMoving() && seeker.IsDone();
    }

    public Vector3 GetPosition() {
        return this.position;
    }

    public void SetPosition(Vector3 position) {
        this.position = position;
    }

    public Vector3 GetLastMoveDir() {
        return this.lastMoveDir;
    }

    public void SetLastMoveDir(Vector3 lastMoveDir) {
        // Not supported
    }

    public Vector3 GetMovingToFinalPosition() {
        return this.moveToPosition;
    }

    public void StopMovingIgnoreInterruptIfMatches(Action<Vector3> OnPathMovementInterrupted) {
        if (this.OnPathMovementInterrupted == OnPathMovementInterrupted) {
            StopMovingIgnoreInterrupt();
        } else {
            StopMoving();
        }
    }

    public void StopMovingIgnoreInterrupt() {
        OnPathMovementInterrupted = null;
        StopMoving();
    }

    public void StopMovingIfOnPathArrivedAtPositionMatches(Action<Vector3> OnPathArrivedAtPosition) {
        if (this.OnPathArrivedAtPosition == OnPathArrivedAtPosition) {
            StopMoving();
        }
    }

    /// <summary>
    /// Unlike the plain walker, this also cancels any pending search, drops the path and clears the
    /// arrival callback, so only the interruption callback can fire.
    /// </summary>
    public void StopMoving() {
        // Stop completely
        moving = false;
        moveToPositionRefresher = null;
        this.moveToPosition = position;
        seeker.CancelPath();
        path = null;
        canSearchNewPath = true;
        if (OnStopMoving != null) OnStopMoving();
        OnPathArrivedAtPosition = null;
        Action<Vector3> temp = OnPathMovementInterrupted;
        OnPathMovementInterrupted = null;
        if (temp != null) temp(GetPosition());
    }

    /// <summary>
    /// Without an overlap handler every position counts as free.
    /// </summary>
    private bool CanStopMoving(Vector3 pos) {
        if (unitOverlapHandler != null) {
            return unitOverlapHandler.CanStopMoving(pos);
        }
        return true;
    }

    private bool CanStopMoving() {
        if (unitOverlapHandler != null) {
            return unitOverlapHandler.CanStopMoving(position);
        }
        return true;
    }

    /// <summary>
    /// Returns false and keeps moving when the current spot is reported as occupied.
    /// </summary>
    public bool TryStopMoving() {
        if (CanStopMoving()) {
            StopMoving();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each field is cleared independently, only when it equals the matching argument.
    /// </summary>
    public void ClearCallbacksIfMatches(Action<Vector3> OnPathMovementInterrupted, Action<Vector3> OnPathArrivedAtPosition) {
        if (this.OnPathMovementInterrupted == OnPathMovementInterrupted) this.OnPathMovementInterrupted = null;
        if (this.OnPathArrivedAtPosition == OnPathArrivedAtPosition) this.OnPathArrivedAtPosition = null;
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
    /// Always returns null; failures show up through the callbacks instead.
    /// </summary>
    public V_IObjectWalker_Class.rTryMoveTo? TryMoveTo(Vector3 moveToPosition, Action<Vector3> onPathArrivedAtPosition, Action<Vector3> onPathMovementInterrupted) {
        MoveTo(moveToPosition, onPathArrivedAtPosition, onPathMovementInterrupted);
        return null;
    }

    /// <summary>
    /// Strict comparison: a target exactly minDistance away returns PositionTooClose without
    /// moving.
    /// </summary>
    public V_IObjectWalker_Class.rTryMoveTo? TryMoveToTestDistance(Vector3 moveToPosition, Action<Vector3> onPathArrivedAtPosition, Action<Vector3> onPathMovementInterrupted, float minDistance) {
        if (GetDistance(GetPosition(), moveToPosition) > minDistance) {
            // Far enough away to test for moving
            MoveTo(moveToPosition, onPathArrivedAtPosition, onPathMovementInterrupted);
            return null;
        } else {
            // Position too close
            return new V_IObjectWalker_Class.rTryMoveTo { type = V_IObjectWalker_Class.rTryMoveTo.Type.PositionTooClose };
        }
    }

    /// <summary>
    /// New callbacks are stored before the overlap probe. If the probe fails, StopMoving invokes
    /// the caller's own new interruption callback synchronously, inside this call.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        if (IsMoving()) {
            // Was already moving - interrupt
            Action<Vector3> temp = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            if (temp != null) temp(GetPosition());
        }

        this.moveToPosition = moveToPosition;
        this.finalPathMaxDistance = FINAL_PATH_MAX_DISTANCE_DEFAULT;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;

        // The probe point lies one OverlapSystem.quadrantSize step from the current position
        // toward the target.
        lastMoveDir = (moveToPosition - position).normalized;
        Vector3 checkCanMoveToPosition = position + lastMoveDir * OverlapSystem.quadrantSize;
        if (CanStopMoving(checkCanMoveToPosition)) {
            // Can move, set destination
            moving = true;
            Vector3 newDestination = position;
            seeker.CancelPath();
            // newDestination holds the current position and is passed as the start point; the
            // result arrives later through OnPathComplete.
            seeker.StartPath(newDestination, moveToPosition, OnPathComplete);
            canSearchNewPath = false;
        } else {
            // Can't move
            StopMoving();
        }

        if (moving) {
            if (OnStartMoving != null) OnStartMoving();
        }
        // This runs even after a failed probe. StopMoving set the target to the current position,
        // so the distance is 0, ArrivedAtPosition runs with no callbacks left and OnStopMoving is
        // raised again. With threshold 5 and a target 3 away, the search starts but arrival
        // completes immediately.
        if (GetDistance(position, moveToPosition) < finalPathMaxDistance) {
            // Close Enough
            ArrivedAtPosition();
        }
    }

    /// <summary>
    /// The flag argument is ignored; only SetMoveToExactFinalPosition changes that behaviour.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition) {
        MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    /// <summary>
    /// Same flow as the three-argument overload, with a caller-chosen threshold and alternatives
    /// stored for the arrival retarget.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        if (IsMoving()) {
            // Was already moving - interrupt
            Action<Vector3> temp = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            if (temp != null) temp(GetPosition());
        }

        this.moveToPosition = moveToPosition;
        this.finalPathMaxDistance = finalPathMaxDistance;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;
        this.alternativePositions = alternativePositions;

        lastMoveDir = (moveToPosition - position).normalized;
        Vector3 checkCanMoveToPosition = position + lastMoveDir * OverlapSystem.quadrantSize;
        if (CanStopMoving(checkCanMoveToPosition)) {
            // Can move, set destination
            moving = true;
            Vector3 newDestination = position;
            seeker.CancelPath();
            seeker.StartPath(newDestination, moveToPosition, OnPathComplete);
            canSearchNewPath = false;
        } else {
            // Can't move
            StopMoving();
        }

        if (moving) {
            if (OnStartMoving != null) OnStartMoving();
        }
        if (GetDistance(position, moveToPosition) < finalPathMaxDistance) {
            // Close Enough
            ArrivedAtPosition();
        }
    }

    /// <summary>
    /// The refresher is set before calling MoveTo, which leaves it in place; the target function is
    /// read once now.
    /// </summary>
    public void MoveTo(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        this.moveToPositionRefresher = new MoveToPositionRefresher(GetMoveToPosition, testMoveToPositionTimer);
        MoveTo(GetMoveToPosition(), finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    /// <summary>
    /// Countdown timer that signals when the tracked target should be read again.
    /// </summary>
    private class MoveToPositionRefresher {
        public Func<Vector3> GetMoveToPosition;
        private float testMoveToPositionTimer;
        private float testMoveToPositionTimerMax;

        public MoveToPositionRefresher(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimerMax) {
            this.GetMoveToPosition = GetMoveToPosition;
            this.testMoveToPositionTimerMax = testMoveToPositionTimerMax;
            testMoveToPositionTimer = testMoveToPositionTimerMax;
        }

        /// <summary>
        /// Overshoot carries into the next period. For example, with max 1, timer 0.2 and deltaTime
        /// 0.5, the timer reaches -0.3, returns true and becomes 0.7.
        /// </summary>
        public bool ShouldRefreshMoveToPosition(float deltaTime) {
            testMoveToPositionTimer -= deltaTime;
            if (testMoveToPositionTimer <= 0f) {
                testMoveToPositionTimer += testMoveToPositionTimerMax;
                return true;
            }
            return false;
        }

    }
    #endregion

    /// <summary>
    /// Straight-line distance in all three axes, z included, even though steps move only in XY.
    /// </summary>
    private float GetDistance(Vector3 pointA, Vector3 pointB) {
        return Vector3.Distance(pointA, pointB);
    }

}
