/*
 * An actor aiming at targets that reports which damage kinds it can cause.
 */
using UnityEngine;

public interface V_ITarget_Actor {
    V_Object GetParentObject();

    Vector3 GetPosition();

    bool CanCauseButtonDamage();

    bool CanCauseNumberDamage();
}
