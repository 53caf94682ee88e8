/*
 * Wraps a Unity Transform so logic can work with it through interfaces. Position is read and
 * written in world space, while scale and Euler angles use local space. DestroySelf removes the
 * whole GameObject.
 */
using UnityEngine;
using static V_IObjectTransform_Class;

public class V_ObjectTransform : V_IObjectTransform, V_IDestroySelf {

    private GameObject gameObject;
    private Transform transform;

    public V_ObjectTransform(Transform transform) {
        this.transform = transform;
        this.gameObject = transform.gameObject;
    }

    public void SetPosition(Vector3 position) {
        transform.position = position;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public void SetScale(Vector3 scale) {
        transform.localScale = scale;
    }

    public Vector3 GetScale() {
        return transform.localScale;
    }

    public void SetEuler(Vector3 euler) {
        transform.localEulerAngles = euler;
    }

    public Vector3 GetEuler() {
        return transform.localEulerAngles;
    }

    public void SetEulerZ(float eulerZ) {
        // localEulerAngles returns a struct copy, so the z change must be made on a local and
        // written back as a whole vector.
        Vector3 localEulerAngles = transform.localEulerAngles;
        localEulerAngles.z = eulerZ;
        transform.localEulerAngles = localEulerAngles;
    }

    public float GetEulerZ() {
        // Unity reports angles normalised to 0–360, so setting -90 reads back as 270.
        return transform.localEulerAngles.z;
    }

    public Transform GetTransform() {
        return transform;
    }

    public void DestroySelf() {
        // Unity destroys the object at the end of the current frame, not immediately.
        GameObject.Destroy(gameObject);
    }
}
