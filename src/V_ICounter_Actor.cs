/*
 * The side performing a counter, exposing its position and parent object.
 */
using UnityEngine;

public interface V_ICounter_Actor : V_IHasObjectParent {

    Vector3 GetPosition();

}
