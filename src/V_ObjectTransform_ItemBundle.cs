/*
 * Instantiates the pfItemBundle prefab and attaches it to the parent object's transform.
 */
using UnityEngine;

public class V_ObjectTransform_ItemBundle : V_IDestroySelf
{
    private V_IObjectTransform objectTransformParent;
    private Transform transform;

    public V_ObjectTransform_ItemBundle(V_IObjectTransform objectTransformParent) {
        this.objectTransformParent = objectTransformParent;

        transform = GameObject.Instantiate(Resource_Loader.Load<GameObject>("pfItemBundle"), Vector3.zero, Quaternion.identity).transform;
        // Passing false keeps the prefab's own local position, rotation and scale relative to the
        // parent, instead of holding on to its world placement at the origin.
        transform.SetParent(objectTransformParent.GetTransform(), false);
    }

    public void DestroySelf() {
    }
}
