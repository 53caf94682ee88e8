/*
 * Declares a memberless interface; implementers need define no methods.
 */
using UnityEngine;

public interface V_IMeleeAttack {
}
