/*
 * Supplies a position by calling the delegate given at construction on each request, so the result
 * is whatever that delegate returns at that moment.
 */
using UnityEngine;

/// <summary>
/// Hold World Position
/// </summary>
public class V_IHasWorldPosition_Class : V_IHasWorldPosition {

    private MyUtils.DelVector3 GetPositionFunc;

    public V_IHasWorldPosition_Class(MyUtils.DelVector3 GetPositionFunc) {
        this.GetPositionFunc = GetPositionFunc;
    }

    public Vector3 GetPosition() {
        return GetPositionFunc();
    }
}
