/*
 * Condition that checks whether the unit has any target within a range. It hands the unit, its
 * team, its V_ITarget_Actor logic and the resolved range to
 * V_ObjectFunc_Targeting.GetCondition_HasTarget. It saves one VariableParam after the base type
 * and name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitActionCondition_HasTargetInRange : UnitActionCondition {

    public VariableParam params_range;

    public UnitActionCondition_HasTargetInRange() {
        type = Type.HasTargetInRange;
        // Default range of 50, editable from 0 to 999.
        params_range = new VariableParam {
            paramName = "Range",
            variableType = VariableObject.Type.Float,
            defaultValue = 50f,
        };
    }

    public UnitActionCondition_HasTargetInRange(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        nameReadable = dataArr[1];
        // Field 2 is the range, matching Save.
        params_range = VariableParam.Load(dataArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_range.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Range, params_range, 0f, 999f));
        return paramInfoList;
    }

    public override V_ICondition GetCondition(V_Object unitObject) {
        // The range is resolved once when the condition is built, through the variable container
        // that Setup set.
        float range = (float)params_range.GetValue(GetVariable);
        return V_ObjectFunc_Targeting.GetCondition_HasTarget(unitObject, unitObject.GetTeam(), unitObject.GetLogic<V_ITarget_Actor>(), range);
    }

    public override string Save() {
        string[] dataArr = new[] {
            (int)type + "",
            nameReadable,
            params_range.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }
}
