/*
 * Pushes an object away from a point through supplied position getter and setter delegates. A 2D
 * raycast against the path blocker layer mask stops the push at walls. Knockback moves the object
 * at once, while KnockbackSlide replaces any running slide logic on the parent object with a new
 * one.
 */
using System;
using UnityEngine;

public class V_IKnockback_Actee_Class : V_IKnockback_Actee {

    V_Object parentObject;
    Action<Vector3> SetPosition;
    Func<Vector3> GetPosition;

    public V_IKnockback_Actee_Class(V_Object parentObject, Action<Vector3> SetPosition, Func<Vector3> GetPosition) {
        this.parentObject = parentObject;
        this.SetPosition = SetPosition;
        this.GetPosition = GetPosition;
    }

    public void Knockback(Vector3 from, float distance) {
        // The direction points from the source to this object. If both are at the same spot, the
        // normalized vector is zero and nothing moves.
        Vector3 knockbackDir = (GetPosition() - from).normalized;
        RaycastHit2D raycast = TestRaycast(knockbackDir, distance);
        // A blocker within range shortens the push to the hit distance: a 3 unit knockback with a
        // wall 1.2 units away moves the object only 1.2 units.
        if (raycast.collider != null) {
            distance = raycast.distance;
        }
        SetPosition(GetPosition() + knockbackDir * distance);
    }

    public void KnockbackSlide(Vector3 slideToPosition, float slideSpeed, Action OnKnockbackSlideDestroySelf) {
        V_ObjectLogic_Slide slideLogic = parentObject.GetLogic<V_ObjectLogic_Slide>();
        if (slideLogic != null) {
            slideLogic.ForceDestroySelf();
        }
        parentObject.AddActiveLogic(new V_ObjectLogic_Slide(parentObject, SetPosition, GetPosition, slideToPosition, slideSpeed, OnKnockbackSlideDestroySelf, parentObject.GetSuperLogic(), 990, 5f));
    }

    bool CanMoveTowards(Vector3 dir, float distance) {
        return TestRaycast(dir, distance).collider == null;
    }

    RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        RaycastHit2D raycastHit2D;
        raycastHit2D = Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskPathBlockers);
        return raycastHit2D;
    }


}
