/*
 * Moves a position in a straight line toward a target, one step per Update call, and treats the
 * target as reached once within a distance threshold. MoveTo stores the target and two one-shot
 * callbacks. The arrival callback fires when movement ends at the target. The interruption
 * callback fires when a later MoveTo replaces the move or StopMoving ends it. On arrival, if an
 * overlap handler reports the spot is taken and alternative positions were given, the walker
 * retargets once to a nearby valid spot. The Func-based MoveTo re-reads the target on a fixed
 * interval, and the second constructor hooks Update into the main update loop until DestroySelf.
 */
using System;
using UnityEngine;

public class V_ObjectWalker : V_IObjectWalker, V_IDestroySelf {

    /// <summary>
    /// Default arrival threshold used by the three-argument MoveTo; the retarget in Update uses a
    /// fifth of it, 5 / 5 = 1.
    /// </summary>
    private const float FINAL_PATH_MAX_DISTANCE_DEFAULT = 5f;

    public event Action OnStartMoving;
    public event Action OnStopMoving;

    /// <summary>
    /// One-shot callbacks: each is taken out of its field before being invoked, so it runs at most
    /// once per move.
    /// </summary>
    private Action<Vector3> OnPathArrivedAtPosition;
    private Action<Vector3> OnPathMovementInterrupted;


    private V_IUnitOverlapHandler unitOverlapHandler;
    private float speed;
    /// <summary>
    /// Update treats the target as reached when the remaining distance is strictly below this;
    /// every MoveTo sets it before moving becomes true.
    /// </summary>
    private float finalPathMaxDistance;
    private Vector3 position;
    private Vector3 moveToPosition;
    /// <summary>
    /// Normalized direction of the latest step; only refreshed while moving.
    /// </summary>
    private Vector3 lastMoveDir;
    private V_IObjectWalker_Class.AlternativePositions alternativePositions;
    /// <summary>
    /// Non-null only while following a target supplied by the Func overload of MoveTo; stopping or
    /// retargeting clears it.
    /// </summary>
    private MoveToPositionRefresher moveToPositionRefresher;
    private bool moving;

    public V_ObjectWalker(Vector3 position, float speed) {
        this.position = position;
        this.speed = speed;
        this.moveToPosition = position;
        moving = false;

        unitOverlapHandler = null;
        alternativePositions = null;
        moveToPositionRefresher = null;

        // An empty handler keeps the delegate non-null, so DestroySelf can invoke it without a
        // null check.
        OnDestroySelf += () => {
        };
    }

    public V_ObjectWalker(Vector3 position, float speed, V_Main.DelRegisterOnUpdate RegisterOnUpdate, V_Main.DelRegisterOnUpdate DeregisterOnUpdate) {
        this.position = position;
        this.speed = speed;
        this.moveToPosition = position;
        moving = false;

        unitOverlapHandler = null;
        alternativePositions = null;
        moveToPositionRefresher = null;
        // Update is registered here and removed again by the handler added below when DestroySelf
        // runs; the first constructor registers nothing, so its owner must call Update.
        RegisterOnUpdate(Update, V_Main.UpdateType.Main);

        OnDestroySelf += () => {
            DeregisterOnUpdate(Update, V_Main.UpdateType.Main);
        };
    }

    public void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler) {
        this.unitOverlapHandler = unitOverlapHandler;
    }

    private MyUtils.DelVoid OnDestroySelf;
    public void DestroySelf() {
        OnDestroySelf();
    }

    public void Update(float deltaTime) {
        if (moving) {
            // Each frame moves speed * deltaTime along the normalized direction, e.g. speed 10 and
            // deltaTime 0.1 give a step of 1. At the target itself the direction normalizes to
            // zero, so nothing moves and the zero distance counts as arrival.
            lastMoveDir = (moveToPosition - position).normalized;
            this.position += lastMoveDir * (speed * deltaTime);

            // Clamp to final position
            float distanceSelfToMoveTo = GetDistance(position, moveToPosition);
            // Strict comparison: with threshold 5, a distance of 4.9 arrives and 5.0 does not.
            bool arrivedAtPosition = distanceSelfToMoveTo < finalPathMaxDistance;
            if (arrivedAtPosition) {
                bool canStopMoving;
                // The else branch runs only when CanStopMoving returned false, which requires a
                // non-null unitOverlapHandler, so the handler is never null there.
                if (CanStopMoving() || alternativePositions == null) {
                    canStopMoving = true; 
                } else {
                    // There are alternative positions and the pawn is overlapping someone else
                    bool foundValidPositionAround = unitOverlapHandler.TryGetValidPositionAround(moveToPosition, (position - moveToPosition).normalized, alternativePositions, out Vector3 validPositionAround);
                    if (foundValidPositionAround) {
                        this.alternativePositions = null;
                        // Clearing alternativePositions limits this to one retarget, because the
                        // next arrival takes the first branch. Clearing the refresher keeps a
                        // scheduled refresh from overwriting the new target.
                        this.finalPathMaxDistance = FINAL_PATH_MAX_DISTANCE_DEFAULT / 5f;
                        this.moveToPosition = validPositionAround;
                        this.moveToPositionRefresher = null;
                        canStopMoving = false;
                    } else {
                        canStopMoving = true;
                    }
                }

                if (canStopMoving) {
                    // Arrived at final position
                    moving = false;
                    moveToPositionRefresher = null;
                    // OnStopMoving is raised before the arrival callback. The interruption
                    // callback is discarded unused, because arrival counts as success.
                    if (OnStopMoving != null) OnStopMoving();
                    OnPathMovementInterrupted = null;
                    // The callback is taken out of the field before it is invoked. If it starts a
                    // new move, its new callbacks are not wiped out, and a re-entrant stop cannot
                    // fire it twice.
                    Action<Vector3> temp = OnPathArrivedAtPosition;
                    OnPathArrivedAtPosition = null;
                    if (temp != null) temp(GetPosition());
                }
            }
        } else {
            // Not moving
        }

        // Repath out
        if (IsMoving() && moveToPositionRefresher != null && moveToPositionRefresher.ShouldRefreshMoveToPosition(deltaTime)) {
            // Runs after the movement step, so a move that arrived this frame is no longer moving
            // and is not refreshed. The interruption callback is detached first so MoveTo's
            // "already moving" branch does not fire it. The same callbacks are then handed back,
            // so callers see one continuous move. MoveTo leaves the refresher field untouched,
            // which keeps its timer running.
            Action<Vector3> temp = OnPathMovementInterrupted;
            OnPathMovementInterrupted = null;
            MoveTo(moveToPositionRefresher.GetMoveToPosition(), finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, temp);
        }
    }





    /// <summary>
    /// Only the position changes; the target and moving flag stay as they were, so an active move
    /// continues from the new spot.
    /// </summary>
    public void TeleportTo(Vector3 position) {
        this.position = position;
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

    /// <summary>
    /// Deliberately does nothing; the moving flag is changed only by MoveTo and the stop paths.
    /// </summary>
    public void SetIsMoving(bool isMoving) {
        // Not supported
    }

    public bool IsStopped() {
        return !IsMoving();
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

    /// <summary>
    /// If the given delegate is the current interruption callback, the walker stops without calling
    /// it; otherwise it stops and calls whichever callback is stored.
    /// </summary>
    public void StopMovingIgnoreInterruptIfMatches(Action<Vector3>  OnPathMovementInterrupted) {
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

    /// <summary>
    /// Stops, firing the interruption callback, only when the stored arrival callback equals the
    /// argument; passing null matches when no arrival callback is set.
    /// </summary>
    public void StopMovingIfOnPathArrivedAtPositionMatches(Action<Vector3> OnPathArrivedAtPosition) {
        if (this.OnPathArrivedAtPosition == OnPathArrivedAtPosition) {
            StopMoving();
        }
    }

    /// <summary>
    /// The target is reset to the current position. OnStopMoving is raised even if the walker was
    /// already idle. The arrival callback stays in its field until the next MoveTo overwrites it or
    /// a Clear method removes it.
    /// </summary>
    public void StopMoving() {
        // Stop completely
        moving = false;
        moveToPositionRefresher = null;
        this.moveToPosition = position;
        if (OnStopMoving != null) OnStopMoving();
        Action<Vector3> temp = OnPathMovementInterrupted;
        OnPathMovementInterrupted = null;
        if (temp != null) temp(GetPosition());
    }

    /// <summary>
    /// Without an overlap handler every position counts as a place where movement may stop.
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
    /// Returns false and keeps moving when the overlap handler reports the current spot as
    /// occupied.
    /// </summary>
    public bool TryStopMoving() {
        if (CanStopMoving()) {
            StopMoving();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each field is cleared independently, and only when it equals the matching argument.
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
    /// Always returns null, meaning no failure result; the move is always started.
    /// </summary>
    public V_IObjectWalker_Class.rTryMoveTo? TryMoveTo(Vector3 moveToPosition, Action<Vector3> onPathArrivedAtPosition, Action<Vector3> onPathMovementInterrupted) {
        MoveTo(moveToPosition, onPathArrivedAtPosition, onPathMovementInterrupted);
        return null;
    }

    /// <summary>
    /// Strict comparison: with minDistance 2, a target exactly 2 away returns PositionTooClose and
    /// nothing moves, while 2.1 away starts a move.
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
    /// Any running move's interruption callback fires with the current position before the new
    /// callbacks replace it. alternativePositions and moveToPositionRefresher keep whatever values
    /// earlier calls left.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        if (IsMoving()) {
            // Was already moving - interrupt
            Action<Vector3> temp = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            if (temp != null) temp(GetPosition());
        }

        moving = true;

        this.moveToPosition = moveToPosition;
        this.finalPathMaxDistance = FINAL_PATH_MAX_DISTANCE_DEFAULT;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;


        // Raised on every MoveTo, including refresh-driven retargets of an ongoing move.
        if (OnStartMoving != null) OnStartMoving();
    }

    /// <summary>
    /// The moveToExactFinalPosition flag has no effect here; the call is forwarded unchanged
    /// otherwise.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition) {
        MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    /// <summary>
    /// Like the three-argument overload but with a caller-chosen threshold and alternatives. The
    /// refresher is left alone, which is how the Func overload and the refresh in Update keep it
    /// alive.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        if (IsMoving()) {
            // Was already moving - interrupt
            Action<Vector3> temp = this.OnPathMovementInterrupted;
            this.OnPathMovementInterrupted = null;
            if (temp != null) temp(GetPosition());
        }

        moving = true;

        this.moveToPosition = moveToPosition;
        this.finalPathMaxDistance = finalPathMaxDistance;
        this.OnPathArrivedAtPosition = OnPathArrivedAtPosition;
        this.OnPathMovementInterrupted = OnPathMovementInterrupted;
        this.alternativePositions = alternativePositions;


        if (OnStartMoving != null) OnStartMoving();
    }

    /// <summary>
    /// The refresher must be assigned before the call, because MoveTo does not touch it. The target
    /// function is read once now, and then again each time the timer expires.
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
        /// The period is added back instead of resetting the timer, so overshoot carries over. For
        /// example, with max 0.5, timer 0.1 and deltaTime 0.3, the timer reaches -0.2, returns true
        /// and becomes 0.3. With a max of 0 or less it fires on every call.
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
    /// Straight-line distance in all three axes.
    /// </summary>
    private float GetDistance(Vector3 pointA, Vector3 pointB) {
        return Vector3.Distance(pointA, pointB);
    }

}
