/*
 * Editor descriptor for a List<UnitActionCondition>. SetVal forwards only objects of that list
 * type; null, arrays or lists of other element types are dropped without error.
 */
using System.Collections.Generic;

public class ParamInfo_ConditionList : ParamInfo {

    public System.Func<List<UnitActionCondition>> GetValFunc;
    public System.Action<List<UnitActionCondition>> SetValFunc;

    public ParamInfo_ConditionList() {
        type = Type.ConditionList;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is List<UnitActionCondition>) {
            SetValFunc((List<UnitActionCondition>)newVal);
        }
    }
}
