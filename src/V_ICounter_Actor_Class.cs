/*
 * Identifies the side that performs a counter: its parent object, and a position fetched from the
 * supplied world-position source on each call. The actee's knockback handler reads this position.
 */
using UnityEngine;

using static V_ICounter_Actee_Class;

/// <summary>
/// Counter
/// </summary>
public class V_ICounter_Actor_Class : V_ICounter_Actor, V_IHasObjectParent {
    
    private V_Object parentObject;
    private V_IHasWorldPosition hasWorldPosition;

    public V_ICounter_Actor_Class(V_Object parentObject, V_IHasWorldPosition hasWorldPosition) {
        this.parentObject = parentObject;
        this.hasWorldPosition = hasWorldPosition;
    }

    public V_Object GetParentObject() {
        return parentObject;
    }

    public Vector3 GetPosition() {
        return hasWorldPosition.GetPosition();
    }

}
