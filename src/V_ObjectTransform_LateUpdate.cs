using System;
using UnityEngine;

/// <summary>
/// Transform that follows a position source, such as a walker: each late update moves the
/// Transform to GetPosition. It registers itself through the given function and deregisters on
/// DestroySelf.
/// </summary>
public class V_ObjectTransform_LateUpdate : V_IObjectTransform, V_IDestroySelf {

    private Transform transform;
    private Func<Vector3> GetPositionFunc;
    private Action<Action<float>> DeregisterOnLateUpdate;

    public V_ObjectTransform_LateUpdate(Transform transform, Func<Vector3> GetPositionFunc, Action<Action<float>> RegisterOnLateUpdate, Action<Action<float>> DeregisterOnLateUpdate) {
        this.transform = transform;
        this.GetPositionFunc = GetPositionFunc;
        this.DeregisterOnLateUpdate = DeregisterOnLateUpdate;
        transform.position = GetPositionFunc();
        RegisterOnLateUpdate(LateUpdate);
    }

    private void LateUpdate(float deltaTime) {
        transform.position = GetPositionFunc();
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
        Vector3 localEulerAngles = transform.localEulerAngles;
        localEulerAngles.z = eulerZ;
        transform.localEulerAngles = localEulerAngles;
    }

    public float GetEulerZ() {
        return transform.localEulerAngles.z;
    }

    public Transform GetTransform() {
        return transform;
    }

    public void DestroySelf() {
        DeregisterOnLateUpdate(LateUpdate);
        GameObject.Destroy(transform.gameObject);
    }
}
