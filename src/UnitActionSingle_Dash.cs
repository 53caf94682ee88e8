/*
 * Moves the owning unit in a dash and records where it stood before and after. Setup must run
 * before Execute: it builds the dash helper from the unit's walker logic and binds the attack
 * logic's active-target getter. Execute then uses that helper to dash and writes the unit's
 * positions from immediately before and after the Dash call into two Position variables. The two
 * constructors and Save keep the four parameters in one fixed order, and GetParamInfoList exposes
 * them to an editor.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_Dash : UnitActionCodeBlockSingle {
    public VariableParam params_dashDir;
    public VariableParam params_dashDistance;
    public VariableParam return_startPosition;
    public VariableParam return_endPosition;

    /// <summary>
    /// Created in Setup and reused by each Execute; it stays null until Setup runs, so calling
    /// Execute first fails with a null reference.
    /// </summary>
    V_ObjectAction_Dash objectActionDash;

    public UnitActionSingle_Dash() {
        type = Type.Dash;
        // The direction uses the Int variable type, yet its default holds the DashDir enum value
        // itself.
        params_dashDir = new VariableParam {
            paramName = "Dash Dir",
            variableType = VariableObject.Type.Int,
            defaultValue = V_ObjectAction_Dash.DashDir.LastMoveDir,
        };
        params_dashDistance = new VariableParam {
            paramName = "Dash Distance",
            variableType = VariableObject.Type.Float,
            defaultValue = 30f,
        };
        return_startPosition = new VariableParam {
            paramName = "Return: Start Position",
            variableType = VariableObject.Type.Position,
        };
        return_endPosition = new VariableParam {
            paramName = "Return: End Position",
            variableType = VariableObject.Type.Position,
        };
    }

    /// <summary>
    /// Entries 1 to 4 are direction, distance, start return and end return, matching the order Save
    /// writes them.
    /// </summary>
    public UnitActionSingle_Dash(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_dashDir = VariableParam.Load(splitString[1]);
        params_dashDistance = VariableParam.Load(splitString[2]);
        return_startPosition = VariableParam.Load(splitString[3]);
        return_endPosition = VariableParam.Load(splitString[4]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_dashDir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dashDistance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_startPosition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_endPosition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        // Direction is edited only as a constant: the getter reads defaultValue through int into
        // DashDir and the setter stores the enum back, with no variable name option.
        paramList.Add(new ParamInfo_Enum {
            name = Localization.GetString(Localization.Key.DashDir),
            GetValFunc = () => (V_ObjectAction_Dash.DashDir)(int)params_dashDir.defaultValue,
            SetValFunc = (object obj) => params_dashDir.defaultValue = (V_ObjectAction_Dash.DashDir)(int)obj,
            enumType = typeof(V_ObjectAction_Dash.DashDir),
            GetEnumString = V_ObjectAction_Dash.GetDashDirString,
        });
        // Distance can come either from a Float variable or from a constant that the editor limits
        // to 0 through 999.
        paramList.Add(new ParamInfo_VarVal {
            paramInfoVar = new ParamInfo_VariableName {
                name = Localization.GetString(Localization.Key.DashDistance),
                GetValFunc = () => params_dashDistance.variableName,
                SetValFunc = (_s) => params_dashDistance.variableName = _s,
                validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.Float },
            },
            paramInfoVal = new ParamInfo_Float {
                name = Localization.GetString(Localization.Key.DashDistance),
                minValue = 0f,
                maxValue = 999f,
                GetValFunc = () => (float)params_dashDistance.defaultValue,
                SetValFunc = (_f) => params_dashDistance.defaultValue = _f,
            },
        });
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.StartPosition)),
            GetValFunc = () => return_startPosition.variableName,
            SetValFunc = (_s) => return_startPosition.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { return_startPosition.variableType },
        });
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.EndPosition)),
            GetValFunc = () => return_endPosition.variableName,
            SetValFunc = (_s) => return_endPosition.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { return_endPosition.variableType },
        });
        return paramList;
    }

    public override void Setup(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // The target getter is bound to the attack logic instance that GetLogic returns at this
        // moment, so the unit needs that logic when Setup runs, and a later replacement of it is
        // not seen.
        objectActionDash = new V_ObjectAction_Dash(
            unitObject,
            unitObject.GetLogic<V_IObjectWalker>(),
            unitObject.GetLogic<V_ObjectLogic_AttackSingleTarget>().GetActiveTarget
        );
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        float dashDistance = (float)params_dashDistance.GetValue(GetVariableFunc);
        // The boxed value is cast directly to DashDir, so it must hold something the runtime can
        // unbox as that enum.
        V_ObjectAction_Dash.DashDir dashDir = (V_ObjectAction_Dash.DashDir)params_dashDir.GetValue(GetVariableFunc);
        // The position is sampled before Dash and again after it returns, so the two returns
        // differ only by whatever movement Dash applies before returning.
        Vector3 startPosition = unitObject.GetPosition();
        objectActionDash.Dash(dashDistance, dashDir, 1f, 1f);
        Vector3 endPosition = unitObject.GetPosition();
        return_startPosition.SetValue(GetVariableFunc, startPosition);
        return_endPosition.SetValue(GetVariableFunc, endPosition);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_dashDir.Save(),
            params_dashDistance.Save(),
            return_startPosition.Save(),
            return_endPosition.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
