/*
 * Exposes an object's position as a Vector3, with no setter.
 */
using UnityEngine;

public interface V_IHasWorldPosition {
    Vector3 GetPosition();
}
