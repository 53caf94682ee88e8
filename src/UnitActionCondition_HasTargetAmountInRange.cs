/*
 * Condition that checks whether the unit has a given number of targets within a range. The actual
 * test is delegated to V_ObjectFunc_Targeting.GetCondition_HasTargetAmount, together with the
 * unit's team and its V_ITarget_Actor logic. Range and amount are VariableParams, so each can be a
 * fixed default or be resolved through the unit's variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitActionCondition_HasTargetAmountInRange : UnitActionCondition {

    public VariableParam params_range;
    public VariableParam params_amount;

    public UnitActionCondition_HasTargetAmountInRange() {
        type = Type.HasTargetAmountInRange;
        // Defaults are range 50 and amount 5.
        params_range = new VariableParam {
            paramName = "Range",
            variableType = VariableObject.Type.Float,
            defaultValue = 50f,
        };
        params_amount = new VariableParam {
            paramName = "Amount",
            variableType = VariableObject.Type.Int,
            defaultValue = 5,
        };
    }

    /// <summary>
    /// Fields 2 and 3 are range then amount, in the same order as Save.
    /// </summary>
    public UnitActionCondition_HasTargetAmountInRange(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        nameReadable = dataArr[1];
        params_range = VariableParam.Load(dataArr[2]);
        params_amount = VariableParam.Load(dataArr[3]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_range.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_amount.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        // Editor limits: range from 0 to 999, amount from 1 to 999.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Range, params_range, 0f, 999f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.Amount, params_amount, 1, 999));
        return paramInfoList;
    }

    public override V_ICondition GetCondition(V_Object unitObject) {
        // Both values are read once here, so the returned condition keeps them even if the
        // variables change later; Setup must already have run for GetVariable to work.
        float range = (float)params_range.GetValue(GetVariable);
        int amount = (int)params_amount.GetValue(GetVariable);
        return V_ObjectFunc_Targeting.GetCondition_HasTargetAmount(unitObject, unitObject.GetTeam(), unitObject.GetLogic<V_ITarget_Actor>(), range, amount);
    }

    public override string Save() {
        string[] dataArr = new[] {
            (int)type + "",
            nameReadable,
            params_range.Save(),
            params_amount.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }
}
