/*
 * Computes the unit-length direction from one position to another inside a unit action code block
 * and writes it to a named Position variable. The parameterless constructor builds a fresh block
 * with two zero-defaulted position inputs and one return slot. The string constructor rebuilds the
 * same three parameters from a saved record, and Save writes them back in that same order.
 * RefreshLinks re-resolves each parameter against the current lists, GetParamInfoList describes
 * them for an editor, and Execute does the maths at run time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_CalcPositionDir : UnitActionCodeBlockSingle {
    public VariableParam params_pos1;
    public VariableParam params_pos2;
    public VariableParam return_dir;

    public UnitActionSingle_CalcPositionDir() {
        type = Type.CalcPositionDir;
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
        return_dir = new VariableParam {
            paramName = "Return: Direction between positions",
            variableType = VariableObject.Type.Position,
        };
    }

    /// <summary>
    /// Restores a block written by Save: entry 0 is the numeric type and entries 1 to 3 are the
    /// parameters in the order Save emits them, so both must change together; a non-numeric type
    /// throws from int.Parse.
    /// </summary>
    public UnitActionSingle_CalcPositionDir(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_pos1 = VariableParam.Load(splitString[1]);
        params_pos2 = VariableParam.Load(splitString[2]);
        return_dir = VariableParam.Load(splitString[3]);
    }

    /// <summary>
    /// Every parameter receives the same four lists, so a parameter added to the class also has to
    /// be added here, in Save and in the string constructor.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_pos1.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_pos2.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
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
        // The return slot offers only a variable name, limited to Position variables, because the
        // block writes its result rather than reading a value.
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.DirectionBetweenPositions)),
            GetValFunc = () => return_dir.variableName,
            SetValFunc = (_s) => return_dir.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.Position },
        });
        return paramList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        Vector3 pos1 = (Vector3)params_pos1.GetValue(GetVariableFunc);
        Vector3 pos2 = (Vector3)params_pos2.GetValue(GetVariableFunc);
        // Subtracting pos1 from pos2 points from the first position toward the second: for pos1
        // (0,0,0) and pos2 (3,4,0) the difference (3,4,0) has length 5 and normalizes to
        // (0.6,0.8,0). Equal positions give a zero vector, which Unity's normalized returns
        // unchanged as zero.
        Vector3 dir = (pos2 - pos1).normalized;
        return_dir.SetValue(GetVariableFunc, dir);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_pos1.Save(),
            params_pos2.Save(),
            return_dir.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
