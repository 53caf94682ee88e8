/*
 * Gives other objects the parent object's current position as the point to interact with.
 */
using UnityEngine;

public class V_IInteract_Actee_Class : V_IInteract_Actee {

    V_Object parentObject;

    public V_IInteract_Actee_Class(V_Object parentObject) {
        this.parentObject = parentObject;
    }

    public Vector3 GetInteractPosition() {
        return parentObject.GetPosition();
    }
}
