/// <summary>
/// Editor descriptor for one UnitActionCondition; SetVal forwards only UnitActionCondition
/// instances, so null and other types leave the stored value unchanged.
/// </summary>
public class ParamInfo_Condition : ParamInfo {

    public System.Func<UnitActionCondition> GetValFunc;
    public System.Action<UnitActionCondition> SetValFunc;

    public ParamInfo_Condition() {
        type = Type.Condition;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is UnitActionCondition) {
            SetValFunc((UnitActionCondition)newVal);
        }
    }
}
