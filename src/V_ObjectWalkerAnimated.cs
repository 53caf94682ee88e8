using System;
using UnityEngine;
using V_AnimationSystem;

/// <summary>
/// Moves through a walker and animates the move: the walk animation plays facing the move
/// direction while the walker moves, and the idle animation when it stops. The walker itself is
/// updated by its own logic.
/// </summary>
public class V_ObjectWalkerAnimated : V_IObjectActiveLogic, V_IActiveInactive {

    private const float FINAL_PATH_MAX_DISTANCE_DEFAULT = 5f;

    private V_IObjectWalker walker;
    private V_UnitAnimation unitAnimation;
    private UnitAnimType walkAnimType;
    private UnitAnimType idleAnimType;
    private float walkFrameRateMod;
    private bool walkAnimPlaying;
    private Vector3 walkAnimDir;
    private bool active;

    public V_ObjectWalkerAnimated(V_IObjectWalker walker, V_UnitAnimation unitAnimation, UnitAnimType walkAnimType, UnitAnimType idleAnimType) {
        this.walker = walker;
        this.unitAnimation = unitAnimation;
        this.walkAnimType = walkAnimType;
        this.idleAnimType = idleAnimType;
        walkFrameRateMod = 1f;
        active = true;

        // The walker raises this before its arrival callback, so animations that callback starts
        // are not replaced by idle.
        walker.OnStopMoving += Walker_OnStopMoving;
    }

    private void Walker_OnStopMoving() {
        if (active && walkAnimPlaying) PlayAnimIdle();
    }

    public void Update(float deltaTime) {
        if (!active || !walker.IsMoving()) return;
        Vector3 moveDir = walker.GetLastMoveDir();
        // The walk animation is only started again when it is not playing or the direction
        // changed, so other animations played while walking stay until then.
        if (!walkAnimPlaying || moveDir != walkAnimDir) {
            walkAnimPlaying = true;
            walkAnimDir = moveDir;
            unitAnimation.PlayAnim(walkAnimType, moveDir, walkFrameRateMod);
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
    }

    public Vector3 GetPosition() {
        return walker.GetPosition();
    }

    public void SetPosition(Vector3 position) {
        walker.SetPosition(position);
    }

    public void TeleportTo(Vector3 position) {
        walker.TeleportTo(position);
    }

    public float GetSpeed() {
        return walker.GetSpeed();
    }

    public void SetSpeed(float speed) {
        walker.SetSpeed(speed);
    }

    public void SetWalkAnimType(UnitAnimType walkAnimType) {
        this.walkAnimType = walkAnimType;
        walkAnimPlaying = false;
    }

    public void SetIdleAnimType(UnitAnimType idleAnimType) {
        this.idleAnimType = idleAnimType;
    }

    public void SetWalkFrameRateMod(float walkFrameRateMod) {
        this.walkFrameRateMod = walkFrameRateMod;
        walkAnimPlaying = false;
    }



    public void MoveTo(Vector3 moveToPosition) {
        walker.MoveTo(moveToPosition, FINAL_PATH_MAX_DISTANCE_DEFAULT, null, null, null);
    }

    /// <summary>
    /// OnArrived runs on arrival only, not when the move is interrupted.
    /// </summary>
    public void MoveTo(Vector3 moveToPosition, Action OnArrived, float finalPathMaxDistance) {
        walker.MoveTo(moveToPosition, finalPathMaxDistance, null, (Vector3 position) => OnArrived(), null);
    }

    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition) {
        walker.MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, null);
    }

    public void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        walker.MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    /// <summary>
    /// Follows a moving target, reading its position again every testMoveToPositionTimer seconds.
    /// </summary>
    public void MoveTo(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        walker.MoveTo(GetMoveToPosition, testMoveToPositionTimer, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
    }

    public void StopMoving() {
        walker.StopMoving();
    }

    public void StopMovingIgnoreInterruptIfMatches(Action<Vector3> OnPathMovementInterrupted) {
        walker.StopMovingIgnoreInterruptIfMatches(OnPathMovementInterrupted);
    }

    /// <summary>
    /// Stops only the move that would arrive into this callback, and without its interrupt
    /// callback.
    /// </summary>
    public void StopMovingAndIgnoreInterruptIfOnPathArrivedMatches(Action<Vector3> OnPathArrivedAtPosition) {
        if (walker.IsOnPathArrivedAtPositionEqual(OnPathArrivedAtPosition)) {
            walker.StopMovingIgnoreInterrupt();
        }
    }



    public void PlayAnimIdle() {
        walkAnimPlaying = false;
        unitAnimation.PlayAnim(idleAnimType, walker.GetLastMoveDir(), 1f);
    }

    public void PlayAnimIdleForced(Vector3 dir) {
        walkAnimPlaying = false;
        unitAnimation.PlayAnimForced(idleAnimType, dir, 1f);
    }

    public void PlayAnimIdleIfWalking() {
        if (walkAnimPlaying) PlayAnimIdle();
    }

    /// <summary>
    /// Goes idle only while the playing animation still completes into this callback, so a newer
    /// animation is left alone.
    /// </summary>
    public void PlayAnimIdleIfOnCompleteMatches(V_UnitSkeleton.OnAnimComplete OnAnimComplete) {
        if (unitAnimation.IsOnAnimCompleteEqual(OnAnimComplete)) PlayAnimIdle();
    }

    public void ClearOnAnimInterruptedIfMatches(V_UnitSkeleton.OnAnimInterrupted OnAnimInterrupted) {
        unitAnimation.ClearOnAnimInterruptedIfMatches(OnAnimInterrupted);
    }
}
