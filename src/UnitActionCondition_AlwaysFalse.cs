/*
 * Condition kind that never passes: it returns V_Condition.GetAlwaysFalse and saves only the type
 * and the readable name, in the base two-field format.
 */
using System;
using UnityEngine;

/*
 * Always False
 * */
public class UnitActionCondition_AlwaysFalse : UnitActionCondition {

    public UnitActionCondition_AlwaysFalse() {
        type = Type.AlwaysFalse;
    }

    /// <summary>
    /// Reads the type from field 0 and the name from field 1 of the marker-wrapped text.
    /// </summary>
    public UnitActionCondition_AlwaysFalse(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        nameReadable = dataArr[1];
    }


    public override V_ICondition GetCondition(V_Object unitObject) {
        return V_Condition.GetAlwaysFalse();
    }

    public override string Save() {
        string[] dataArr = new string[] {
            (int)type + "",
            nameReadable,
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }

}
