/*
 * Moves the unit a set distance along a given direction and writes where it stood before and after
 * the move into two named variables. The four VariableParam fields each hold a fixed default or a
 * variable link. GetParamInfoList exposes them for editing, RefreshLinks rebinds them to the
 * current action, variable, code block and condition lists, and Save and the string constructor
 * round-trip them in one fixed five-slot order. Setup must run before Execute, because Execute
 * uses the dash helper that Setup creates.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// DashDir codeBlockSingle
// dash in direction
// params: dashDir, distance
// return: start position, end position
public class UnitActionSingle_DashDir : UnitActionCodeBlockSingle {

    public VariableParam params_dashDir;
    public VariableParam params_dashDistance;
    public VariableParam return_startPosition;
    public VariableParam return_endPosition;

    /// <summary>
    /// Built in Setup and reused by every Execute; it is null until Setup runs, so calling Execute
    /// first would throw a NullReferenceException.
    /// </summary>
    private V_ObjectAction_Dash objectActionDash;

    public UnitActionSingle_DashDir() {
        type = UnitActionCodeBlockSingle.Type.DashDir;
        // The defaults are direction (1, 0) and distance 30. The two return params need no default
        // because Execute writes both of them on every run.
        params_dashDir                  = new VariableParam() { paramName = "Dash Dir", variableType = VariableObject.Type.Position, defaultValue = new Vector3(1, 0) };
        params_dashDistance             = new VariableParam() { paramName = "Dash Distance", variableType = VariableObject.Type.Float, defaultValue = 30f };
        return_startPosition            = new VariableParam() { paramName = "Return: Start Position", variableType = VariableObject.Type.Position };
        return_endPosition              = new VariableParam() { paramName = "Return: End Position", variableType = VariableObject.Type.Position };
    }

    public UnitActionSingle_DashDir(string save) {
        // The slot order must match Save: 0 type, 1 direction, 2 distance, 3 start return, 4 end
        // return. Changing the order on one side only would load params into the wrong fields.
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (UnitActionCodeBlockSingle.Type)int.Parse(saveArr[0]);
        params_dashDir = VariableParam.Load(saveArr[1]);
        params_dashDistance = VariableParam.Load(saveArr[2]);
        return_startPosition = VariableParam.Load(saveArr[3]);
        return_endPosition = VariableParam.Load(saveArr[4]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_dashDir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dashDistance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_startPosition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_endPosition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.DashDir, params_dashDir));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.DashDistance, params_dashDistance, 0f, 999f));
        
        // The return params are offered only as variable-name pickers, each limited to its own
        // type, because they are written into a variable rather than read from a default.
        paramInfoList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, new string[] { Localization.GetString(Localization.Key.StartPosition) }),
            GetValFunc = () => { return return_startPosition.variableName; },
            SetValFunc = (string _s) => { return_startPosition.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { return_startPosition.variableType },
        });
        paramInfoList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, new string[] { Localization.GetString(Localization.Key.EndPosition) }),
            GetValFunc = () => { return return_endPosition.variableName; },
            SetValFunc = (string _s) => { return_endPosition.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { return_endPosition.variableType },
        });

        return paramInfoList;
    }

    public override void Setup(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // The dash helper receives the unit, its walker logic and the attack logic's active-target
        // getter as a delegate, so the target is looked up whenever the helper calls it rather
        // than being fixed here.
        objectActionDash = new V_ObjectAction_Dash(unitObject, unitObject.GetLogic<V_IObjectWalker>(), unitObject.GetLogic<V_ObjectLogic_AttackSingleTarget>().GetActiveTarget);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        float dashDistance = (float)params_dashDistance.GetValue(GetVariableFunc);
        Vector3 dashDir = (Vector3)params_dashDir.GetValue(GetVariableFunc);
        // Normalizing makes the distance param the only length that counts: (3, 4) becomes (0.6,
        // 0.8), so a distance of 30 gives a 30-unit dash, not 150. A zero vector stays zero in
        // Unity, which gives a zero direction.
        dashDir = dashDir.normalized;

        // Save unitPos before dash for return: StartPosition
        Vector3 startPosition = unitObject.GetPosition();

        // Execute dash
        objectActionDash.Dash(dashDistance, dashDir);

        // Save unitPos after dash for return: EndPosition
        Vector3 endPosition = unitObject.GetPosition();
        
        // Both positions are sampled around the Dash call, so the end position is wherever the
        // unit is when Dash returns. Both values are written to the variables named by the return
        // params.
        return_startPosition.SetValue(GetVariableFunc, startPosition);
        return_endPosition.SetValue(GetVariableFunc, endPosition);
    }

    public override string Save() {
        string[] saveArr = new string[5];
        saveArr[0] = "" + (int)type;
        saveArr[1] = params_dashDir.Save();
        saveArr[2] = params_dashDistance.Save();
        saveArr[3] = return_startPosition.Save();
        saveArr[4] = return_endPosition.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
