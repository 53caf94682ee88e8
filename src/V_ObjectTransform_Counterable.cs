/*
 * Creates the pfV_Object_Arrow_Counterable visual under the parent object's transform, at its
 * local origin and unit scale, and starts it hidden; SetVisible then turns it on or off.
 */
using UnityEngine;

public class V_ObjectTransform_Counterable {

    private V_IObjectTransform objectTransformParent;
    private Transform transform;

    public V_ObjectTransform_Counterable(V_IObjectTransform objectTransformParent) {
        this.objectTransformParent = objectTransformParent;

        transform = GameObject.Instantiate(Resource_Loader.Load<GameObject>("pfV_Object_Arrow_Counterable"), Vector3.zero, Quaternion.identity).transform;
        transform.SetParent(objectTransformParent.GetTransform());

        transform.localPosition = new Vector3(0, 0);
        transform.localScale = new Vector3(1, 1);

        SetVisible(false);
    }

    public void SetVisible(bool visible) {
        // Unity makes a destroyed object compare equal to null, so this check lets SetVisible be
        // called safely after the visual's GameObject has been destroyed.
        if(transform != null)
        {
            transform.gameObject.SetActive(visible);
        }
        
    }
}
