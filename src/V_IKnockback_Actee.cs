/*
 * Knockback away from a point, or a slide to a position with a destroy callback.
 */
using System;
using UnityEngine;

public interface V_IKnockback_Actee {
    void Knockback(Vector3 from, float distance);
    void KnockbackSlide(Vector3 slideToPosition, float slideSpeed, Action OnKnockbackSlideDestroySelf);
}
