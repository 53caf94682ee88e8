/*
 * Slides an object toward a point by a share of the remaining gap each frame, with no obstacle
 * test. The target can be fixed, or it can be re-read from a getter on every update so it tracks a
 * moving point. deltaTime is capped at 0.1. Arriving within testDistanceAfterAmount (default 5) or
 * overshooting snaps the object onto the current target. The logic then releases the super-logic
 * slot, removes itself from its parent and invokes the optional callback. The slot is claimed in
 * the constructor, and inactive updates behave like active ones.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_SlideNoRaycast : V_IObjectActiveLogic, V_IObjectLogic {

    private V_Object parentObject;
    private Action<Vector3> SetPosition;
    private Func<Vector3> GetPosition;
    private Vector3 slideTargetPosition;
    private float slideSpeed;
    private Action OnSlideCompleted;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private float testDistanceAfterAmount;
    private Func<Vector3> GetSlideTargetPosition;

    public V_ObjectLogic_SlideNoRaycast(V_Object parentObject, Action<Vector3> SetPosition, Func<Vector3> GetPosition, Vector3 slideTargetPosition, float slideSpeed, 
        Action OnSlideCompleted, V_ISuperLogic superLogic, int superLogicPriority, float testDistanceAfterAmount = 5f) {
        this.parentObject = parentObject;
        this.SetPosition = SetPosition;
        this.GetPosition = GetPosition;
        this.slideTargetPosition = slideTargetPosition;
        this.slideSpeed = slideSpeed;
        this.OnSlideCompleted = OnSlideCompleted;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        this.testDistanceAfterAmount = testDistanceAfterAmount;
        superLogic.SetSuperLogic(this, superLogicPriority);
    }

    /// <summary>
    /// Once this getter is set, each Update replaces slideTargetPosition with its result, so the
    /// value given to the constructor only matters until the first update.
    /// </summary>
    public void SetGetSlideTargetPosition(Func<Vector3> GetSlideTargetPosition) {
        this.GetSlideTargetPosition = GetSlideTargetPosition;
    }

    public void Update(float deltaTime) {
        // move
        if (deltaTime > 0.1f) {
            deltaTime = 0.1f;
        }

        if (GetSlideTargetPosition != null) {
            // The target is refreshed before the distances are measured, so the overshoot test
            // compares both distances against the same target.
            slideTargetPosition = GetSlideTargetPosition();
        }

        float distance = Vector3.Distance(GetPosition(), slideTargetPosition);

        Vector3 dir = slideTargetPosition - GetPosition();

        // The step is proportional to the unnormalized gap. With slideSpeed 10 and deltaTime 0.05,
        // it covers half the gap: 40 units away becomes 20.
        Vector3 newPosition = GetPosition() + dir * slideSpeed * deltaTime;
        SetPosition(newPosition);

        float distanceAfterMove = Vector3.Distance(GetPosition(), slideTargetPosition);

        if (distanceAfterMove < testDistanceAfterAmount || distanceAfterMove > distance) {
            // The object snaps to the target as last read, which is the moving point when a getter
            // is set.
            SetPosition(slideTargetPosition);
            superLogic.ClearSuperLogicIfMatches(this);
            DestroySelf();
            if (OnSlideCompleted != null) OnSlideCompleted();
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    private void DestroySelf() {
        parentObject.RemoveActiveLogic(this);
    }

    /// <summary>
    /// Removes the logic without releasing the slot or invoking the callback.
    /// </summary>
    public void ForceDestroySelf() {
        DestroySelf();
    }

    private bool CanMoveTowards(Vector3 dir, float distance) {
        return TestRaycast(dir, distance).collider == null;
    }

    private RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    private RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskPathBlockers);
    }
}
