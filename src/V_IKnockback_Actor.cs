/*
 * The source of a knockback, exposing only its position.
 */
using UnityEngine;

public interface V_IKnockback_Actor {

    Vector3 GetPosition();
}
