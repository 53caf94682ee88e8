/// <summary>
/// Editor descriptor for a V_AnimationSystem.UnitAnim value, built by CreateParamInfo_UnitAnim;
/// SetVal forwards only UnitAnim instances and silently ignores null or any other type.
/// </summary>
public class ParamInfo_UnitAnim : ParamInfo {

    public System.Func<V_AnimationSystem.UnitAnim> GetValFunc;
    public System.Action<V_AnimationSystem.UnitAnim> SetValFunc;

    public ParamInfo_UnitAnim() {
        type = Type.UnitAnim;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is V_AnimationSystem.UnitAnim) {
            SetValFunc((V_AnimationSystem.UnitAnim)newVal);
        }
    }
}
