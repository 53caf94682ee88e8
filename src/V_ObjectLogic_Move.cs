/*
 * Moves an object in a straight line at constant speed toward a fixed point, reading and writing
 * its position only through the supplied delegates. The constructor claims the super-logic slot at
 * the given priority straight away. Each Update takes one step, and the same Update runs whether
 * or not this logic holds the slot. Once the object is within 5 units of the point, or a step
 * carries it past the point, the logic releases the slot, removes itself from its parent, and then
 * fires the completion callback.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_Move : V_IObjectActiveLogic, V_IObjectLogic {

    private V_Object parentObject;
    private Action<Vector3> SetPosition;
    private Func<Vector3> GetPosition;
    private Vector3 moveToPosition;
    private float moveSpeed;
    private Action OnMoveCompleted;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;

    public V_ObjectLogic_Move(V_Object parentObject, Action<Vector3> SetPosition, Func<Vector3> GetPosition, Vector3 moveToPosition, float moveSpeed, 
        Action OnMoveCompleted, V_ISuperLogic superLogic, int superLogicPriority) {
        this.parentObject = parentObject;
        this.SetPosition = SetPosition;
        this.GetPosition = GetPosition;
        this.moveToPosition = moveToPosition;
        this.moveSpeed = moveSpeed;
        this.OnMoveCompleted = OnMoveCompleted;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        superLogic.SetSuperLogic(this, superLogicPriority);
    }

    public void Update(float deltaTime) {
        // move

        float distance = Vector3.Distance(GetPosition(), moveToPosition);

        Vector3 dir = moveToPosition - GetPosition();
        dir.Normalize();

        // The direction is normalized, so the step length is moveSpeed * deltaTime however far
        // away the target is: speed 50 with deltaTime 0.02 moves 1 unit.
        Vector3 newPosition = GetPosition() + dir * moveSpeed * deltaTime;
        SetPosition(newPosition);

        float distanceAfterMove = Vector3.Distance(GetPosition(), moveToPosition);

        // A growing distance means the step overshot: from 8 units away, a 20-unit step ends 12
        // away, and 12 > 8 ends the move. The position is left where the step put it and is not
        // snapped to the target.
        if (distanceAfterMove < 5f || distanceAfterMove > distance) {
            // The callback runs last, after the slot is released and the logic is removed, so
            // anything it starts sees that state.
            superLogic.ClearSuperLogicIfMatches(this);
            DestroySelf();
            OnMoveCompleted();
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
