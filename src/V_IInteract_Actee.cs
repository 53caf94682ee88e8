/*
 * Provides the world point used for interacting with this object.
 */
using UnityEngine;

public interface V_IInteract_Actee { 

    Vector3 GetInteractPosition();
}
