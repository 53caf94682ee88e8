/*
 * Returns the parent V_Object; both counter interfaces extend this one.
 */
using UnityEngine;

public interface V_IHasObjectParent {
    V_Object GetParentObject();
}
