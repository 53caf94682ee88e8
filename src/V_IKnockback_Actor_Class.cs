/*
 * Reports the knockback source position by reading it from the wrapped world-position object on
 * each call.
 */
using UnityEngine;

public class V_IKnockback_Actor_Class : V_IKnockback_Actor {

    V_IHasWorldPosition ihasWorldPosition;

    public V_IKnockback_Actor_Class(V_IHasWorldPosition ihasWorldPosition) {
        this.ihasWorldPosition = ihasWorldPosition;
    }

    public Vector3 GetPosition() {
        return ihasWorldPosition.GetPosition();
    }

}
