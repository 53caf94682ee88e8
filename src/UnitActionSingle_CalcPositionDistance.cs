/*
 * Measures the straight-line distance between two positions in a unit action code block and stores
 * it in a named Float variable. The default constructor creates zero-defaulted position inputs and
 * a return slot. The string constructor restores them from a saved record in the order Save writes
 * them. RefreshLinks re-resolves each parameter, GetParamInfoList describes them for editing, and
 * Execute computes the value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_CalcPositionDistance : UnitActionCodeBlockSingle {
    public VariableParam params_pos1;
    public VariableParam params_pos2;
    public VariableParam return_distance;

    public UnitActionSingle_CalcPositionDistance() {
        type = Type.CalcPositionDistance;
        params_pos1 = new VariableParam {
            paramName = "Position 1",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
        params_pos2 = new VariableParam {
            paramName = "Position 2",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
        return_distance = new VariableParam {
            paramName = "Return: Distance",
            variableType = VariableObject.Type.Float,
        };
    }

    /// <summary>
    /// Index 0 holds the type and indexes 1 to 3 hold the two positions and the return slot exactly
    /// as Save orders them; a record with fewer entries throws an index error.
    /// </summary>
    public UnitActionSingle_CalcPositionDistance(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_pos1 = VariableParam.Load(splitString[1]);
        params_pos2 = VariableParam.Load(splitString[2]);
        return_distance = VariableParam.Load(splitString[3]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_pos1.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_pos2.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(ParamInfo.CreateVariableParamInfo_Position(
            Localization.GetString(Localization.Key.Position) + " 1",
            params_pos1
        ));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Position(
            Localization.GetString(Localization.Key.Position) + " 2",
            params_pos2
        ));
        // The allowed variable type is read from return_distance itself, so it follows whatever
        // type the loaded parameter carries instead of a fixed Float.
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.Distance)),
            GetValFunc = () => return_distance.variableName,
            SetValFunc = (_s) => return_distance.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { return_distance.variableType },
        });
        return paramList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // Both positions are unboxed straight to Vector3, so a linked variable holding another
        // type throws InvalidCastException; for (0,0,0) and (3,4,0) the result is 5, and identical
        // positions give 0.
        var distance = Vector3.Distance(
            (Vector3)params_pos1.GetValue(GetVariableFunc),
            (Vector3)params_pos2.GetValue(GetVariableFunc)
        );
        return_distance.SetValue(GetVariableFunc, distance);
    }

    /// <summary>
    /// The type comes first, then the parameters in the same order the string constructor reads
    /// them back by index.
    /// </summary>
    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_pos1.Save(),
            params_pos2.Save(),
            return_distance.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
