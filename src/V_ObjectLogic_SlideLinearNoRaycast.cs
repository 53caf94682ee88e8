/*
 * Slides an object toward a fixed point at constant speed, with no obstacle test. deltaTime is
 * capped at 0.1 per frame. When the object comes within testDistanceAfterAmount (default 5) or a
 * step overshoots, the position is snapped onto the target. The logic then releases the
 * super-logic slot, removes itself from its parent and invokes the optional callback. It claims
 * the slot on construction and runs identically whether or not it holds the slot.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_SlideLinearNoRaycast : V_IObjectActiveLogic, V_IObjectLogic {

    private V_Object parentObject;
    private Action<Vector3> SetPosition;
    private Func<Vector3> GetPosition;
    private Vector3 slideTargetPosition;
    private float slideSpeed;
    private Action OnSlideCompleted;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private float testDistanceAfterAmount;

    public V_ObjectLogic_SlideLinearNoRaycast(V_Object parentObject, Action<Vector3> SetPosition, Func<Vector3> GetPosition, Vector3 slideTargetPosition, float slideSpeed, 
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

    public void Update(float deltaTime) {
        // move
        if (deltaTime > 0.1f) {
            // The cap limits the step to slideSpeed * 0.1. With speed 100, even a half-second
            // frame moves only 10 units.
            deltaTime = 0.1f;
        }

        float distance = Vector3.Distance(GetPosition(), slideTargetPosition);

        Vector3 dir = slideTargetPosition - GetPosition();
        // The direction is normalized, so speed is constant in units per second and does not
        // shrink with the remaining distance.
        dir.Normalize();

        Vector3 newPosition = GetPosition() + dir * slideSpeed * deltaTime;
        SetPosition(newPosition);

        float distanceAfterMove = Vector3.Distance(GetPosition(), slideTargetPosition);

        // From 4 units out at speed 100 with deltaTime 0.1, the step ends 6 units past the target.
        // That distance is greater than 4, so the slide ends.
        if (distanceAfterMove < testDistanceAfterAmount || distanceAfterMove > distance) {
            // Snapping makes the final position exactly the target, so the threshold and overshoot
            // leave no gap.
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
    /// Ends the slide without releasing the slot, snapping the position or invoking the callback.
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
