/*
 * Editor descriptor for a V_AnimationSystem.UnitAnimType value, built by
 * CreateParamInfo_UnitAnimType around a VariableParam's defaultValue. Its typed delegates hide the
 * base ones; SetVal passes only UnitAnimType values through.
 */
using UnityEngine;

public class ParamInfo_UnitAnimType : ParamInfo {

    public System.Func<V_AnimationSystem.UnitAnimType> GetValFunc;
    public System.Action<V_AnimationSystem.UnitAnimType> SetValFunc;

    public ParamInfo_UnitAnimType() {
        type = Type.UnitAnimType;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is V_AnimationSystem.UnitAnimType) {
            SetValFunc((V_AnimationSystem.UnitAnimType)newVal);
        }
    }
}
