/*
 * Slides an object toward a fixed point, covering a fraction of the remaining gap each frame so it
 * slows as it nears. Before each step it raycasts along the step against the path-blocker layer
 * mask, and a hit cancels the step. The slide finishes on a blocked step, on arriving within
 * testDistanceAfterAmount (default 5), or on overshooting. Finishing releases the super-logic
 * slot, removes the logic from its parent and invokes the optional callback. The logic claims the
 * slot when it is built and updates the same way whether or not it holds it.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Slide : V_IObjectActiveLogic, V_IObjectLogic {

    private V_Object parentObject;
    private Action<Vector3> SetPosition;
    private Func<Vector3> GetPosition;
    private Vector3 slideTargetPosition;
    private float slideSpeed;
    private Action OnSlideCompleted;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private float testDistanceAfterAmount;

    public V_ObjectLogic_Slide(V_Object parentObject, Action<Vector3> SetPosition, Func<Vector3> GetPosition, Vector3 slideTargetPosition, float slideSpeed, 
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
            // deltaTime is capped at 0.1 to bound the fraction moved in one frame. With slideSpeed
            // 5, one long frame moves at most 50% of the gap.
            deltaTime = 0.1f;
        }

        float distance = Vector3.Distance(GetPosition(), slideTargetPosition);

        // dir is not normalized, so each step is dir * slideSpeed * deltaTime, a share of the
        // remaining distance. With speed 5 and deltaTime 0.02, the step is 10%, so 100 units away
        // becomes 90.
        Vector3 dir = slideTargetPosition - GetPosition();

        // The ray length equals that step length, so only blockers within the coming step stop the
        // slide.
        bool canMove = CanMoveTowards(dir, (dir.magnitude * slideSpeed * deltaTime));
        if (canMove) {
            Vector3 newPosition = GetPosition() + dir * slideSpeed * deltaTime;
            SetPosition(newPosition);
        }

        float distanceAfterMove = Vector3.Distance(GetPosition(), slideTargetPosition);

        // A blocked step also ends the slide, with the object left where it stood. If slideSpeed *
        // deltaTime exceeds 2, the step overshoots far enough for the distance to grow.
        if (!canMove || distanceAfterMove < testDistanceAfterAmount || distanceAfterMove > distance) {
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
    /// Removes the logic without releasing the slot or invoking OnSlideCompleted.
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
