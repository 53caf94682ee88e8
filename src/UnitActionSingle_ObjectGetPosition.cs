/*
 * Code block step that reads a target object from one variable and stores that object's position
 * in another variable. Both are VariableParams resolved through the caller's variable lookup. The
 * step saves its type and the two params in a CODEBLOCKSINGLE entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_ObjectGetPosition : UnitActionCodeBlockSingle {

    public VariableParam params_targetObject;
    public VariableParam params_returnPosition;

    public UnitActionSingle_ObjectGetPosition() : base() {
        type = Type.ObjectGetPosition;
        // Expects a V_Object variable.
        params_targetObject = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object,
        };
        // Expects a Position variable, which receives the result.
        params_returnPosition = new VariableParam {
            paramName = "Return: Position",
            variableType = VariableObject.Type.Position,
        };
    }

    /// <summary>
    /// Fields 1 and 2 are target then return, matching Save.
    /// </summary>
    public UnitActionSingle_ObjectGetPosition(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        params_targetObject = VariableParam.Load(dataArr[1]);
        params_returnPosition = VariableParam.Load(dataArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_returnPosition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObject));
        // The label is the localized Return text formatted with the localized Position word.
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.Position)), params_returnPosition));

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        V_Object targetObject = (V_Object)params_targetObject.GetValue(GetVariableFunc);
        // With no target, the return variable is left as it was.
        if (targetObject != null) {
            params_returnPosition.SetValue(GetVariableFunc, targetObject.GetPosition());
        }
    }

    public override string Save() {
        string[] dataArr = new string[] {
            (int)type + "",
            params_targetObject.Save(),
            params_returnPosition.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODEBLOCKSINGLE");
    }

}
