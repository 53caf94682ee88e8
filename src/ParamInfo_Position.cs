/*
 * Editor descriptor for a Vector3 position. SetVal forwards only boxed Vector3 values; a Vector2
 * or null is ignored rather than converted.
 */
using UnityEngine;

public class ParamInfo_Position : ParamInfo {

    public System.Func<Vector3> GetValFunc;
    public System.Action<Vector3> SetValFunc;

    public ParamInfo_Position() {
        type = Type.Position;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is Vector3) {
            SetValFunc((Vector3)newVal);
        }
    }
}
