/*
 * Creates the pfBoostFire visual under the parent object's transform, 1.5 units up and scaled
 * fivefold, and starts it hidden; SetVisible later shows or hides it by activating its GameObject.
 */
using UnityEngine;
using static Player;

public class V_ObjectTransform_BoostFire : V_IDestroySelf
{

    private V_IObjectTransform objectTransformParent;
    private Transform transform;

    public V_ObjectTransform_BoostFire(V_IObjectTransform objectTransformParent) {
        this.objectTransformParent = objectTransformParent;

        transform = GameObject.Instantiate(Resource_Loader.Load<GameObject>("pfBoostFire"), Vector3.zero, Quaternion.identity).transform;
        transform.SetParent(objectTransformParent.GetTransform());

        // These values are local, so they apply relative to the parent set just above, not to the
        // world origin the prefab was created at.
        transform.localPosition = new Vector3(0, 1.5f);
        transform.localScale = new Vector3(1, 1) * 5f;

        SetVisible(false);

    }

    public void SetVisible(bool visible) {
        transform.gameObject.SetActive(visible);
    }

    public void DestroySelf() {
    }
}
