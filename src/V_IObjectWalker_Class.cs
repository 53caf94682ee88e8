/*
 * Walker base class that gives each method a do-nothing default. Queries report a stopped unit at
 * the origin with zero speed, and the movement and callback methods have empty bodies. All methods
 * are virtual, so a subclass overrides only what it needs. The nested AlternativePositions class
 * bundles candidate distances with a shuffled angle order for the MoveTo overloads that accept
 * one.
 */
using System;
using UnityEngine;

public class V_IObjectWalker_Class : V_IObjectWalker {

    public event Action OnStartMoving;
    public event Action OnStopMoving;

    public V_IObjectWalker_Class() {

    }

    public virtual void Update(float deltaTime) {

    }

    public virtual void SetSpeed(float speed) {

    }

    public virtual float GetSpeed() {
        return 0f;
    }

    public virtual bool IsMoving() {
        return false;
    }

    public virtual void SetIsMoving(bool isMoving) {
    }

    /// <summary>
    /// Defaults to true, in line with IsMoving returning false.
    /// </summary>
    public virtual bool IsStopped() {
        return true;
    }

    public virtual Vector3 GetPosition() {
        return Vector3.zero;
    }

    public virtual void SetPosition(Vector3 position) {
    }

    public virtual Vector3 GetLastMoveDir() {
        return Vector3.zero;
    }

    public virtual void SetLastMoveDir(Vector3 lastMoveDir) {
    }

    public virtual Vector3 GetMovingToFinalPosition() {
        return Vector3.zero;
    }

    public virtual void StopMoving() {
    }

    public virtual void StopMovingIgnoreInterrupt() {
    }

    public virtual void StopMovingIgnoreInterruptIfMatches(Action<Vector3> OnPathMovementInterrupted) {
    }

    public virtual void StopMovingIfOnPathArrivedAtPositionMatches(Action<Vector3> OnPathArrivedAtPosition) {
    }

    public virtual void TeleportTo(Vector3 position) {
    }

    /// <summary>
    /// Reports success by default, because a walker that never moves is already stopped.
    /// </summary>
    public virtual bool TryStopMoving() {
        return true;
    }

    public virtual void ClearCallbacksIfMatches(Action<Vector3> OnPathMovementInterrupted, Action<Vector3> OnPathArrivedAtPosition) {
    }

    public virtual void ClearOnPathMovementInterruptedIfMatches(Action<Vector3> OnPathMovementInterrupted) {
    }

    public virtual void ClearOnPathArrivedAtPositionIfMatches(Action<Vector3> OnPathArrivedAtPosition) {
    }

    /// <summary>
    /// Defaults to false, so no callback is treated as the current arrival handler.
    /// </summary>
    public virtual bool IsOnPathArrivedAtPositionEqual(Action<Vector3> OnPathArrivedAtPosition) {
        return false;
    }

    public virtual void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler) {
    }

    public virtual void MoveTo(Vector3 moveToPosition, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
    }

    public virtual void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
    }

    public virtual void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition) {
    }

    public virtual void MoveTo(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
    }

    /// <summary>
    /// Pairs candidate distances with an angle order. Each factory call builds a fresh angle array,
    /// but the distance array is kept by reference, not copied.
    /// </summary>
    public class AlternativePositions {
        public float[] distanceArr;
        public int[] angleArr;

        static System.Random deterministicRandom;

        /// <summary>
        /// Wraps the single distance in a one-element array.
        /// </summary>
        public static AlternativePositions CreateAlternativePositions(float distance) {
            return CreateAlternativePositions(new float[] { distance });
        }

        public static AlternativePositions CreateAlternativePositions(float[] distanceArr) {
            // Seventeen angles: plus and minus 20 to 160 in steps of 20, then 180, shuffled so
            // their order varies from call to call.
            int[] angleArr = new int[] { 20, -20, 40, -40, 60, -60, 80, -80, 100, -100, 120, -120, 140, -140, 160, -160, 180 };
            MyUtils.ShuffleArray(angleArr, 30);
            return new AlternativePositions {
                distanceArr = distanceArr,
                angleArr = angleArr,
            };
        }

        public static AlternativePositions CreateAlternativePositionsDeterministic(float distance) {
            return CreateAlternativePositionsDeterministic(new float[] { distance });
        }

        public static AlternativePositions CreateAlternativePositionsDeterministic(float[] distanceArr) {
            // The generator is seeded with a fixed value on first use and then shared. The same
            // sequence of calls therefore yields the same angle orders on every run, while
            // successive calls still get different orders.
            if (deterministicRandom == null) deterministicRandom = new System.Random(56);

            int[] angleArr = new int[] { 20, -20, 40, -40, 60, -60, 80, -80, 100, -100, 120, -120, 140, -140, 160, -160, 180 };
            MyUtils.ShuffleArray(angleArr, 30, deterministicRandom);
            return new AlternativePositions {
                distanceArr = distanceArr,
                angleArr = angleArr,
            };
        }
    }

    /// <summary>
    /// Describes the result of a move attempt; its Type enum has a single PositionTooClose case.
    /// </summary>
    public struct rTryMoveTo {
        public Type type;
        public enum Type { PositionTooClose }
    }
}
