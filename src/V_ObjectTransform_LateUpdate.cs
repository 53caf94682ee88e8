using System;
using UnityEngine;

/// <summary>
/// Transform that follows a position source, such as a walker: each late update moves the
/// Transform to GetPosition. It registers itself through the given function and deregisters on
/// DestroySelf.
/// </summary>
public class V_ObjectTransform_LateUpdate : V_ObjectTransform, V_IDestroySelf {

    private Func<Vector3> GetPositionFunc;
    private Action<Action<float>> DeregisterOnLateUpdate;

    public V_ObjectTransform_LateUpdate(Transform transform, Func<Vector3> GetPositionFunc, Action<Action<float>> RegisterOnLateUpdate, Action<Action<float>> DeregisterOnLateUpdate) : base(transform) {
        this.GetPositionFunc = GetPositionFunc;
        this.DeregisterOnLateUpdate = DeregisterOnLateUpdate;
        SetPosition(GetPositionFunc());
        RegisterOnLateUpdate(LateUpdate);
    }

    private void LateUpdate(float deltaTime) {
        SetPosition(GetPositionFunc());
    }

    public new void DestroySelf() {
        DeregisterOnLateUpdate(LateUpdate);
        base.DestroySelf();
    }
}
