/*
 * Teleports the owning unit to a position read when the block executes. Setup must run first
 * because it builds the teleport helper from the unit and its walker logic, and Execute reuses
 * that helper. The position comes from either a Position variable or a constant vector picked in
 * the editor. Save and the string constructor keep the type and the single position parameter in
 * the same order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_Teleport : UnitActionCodeBlockSingle {
    public VariableParam params_position;

    /// <summary>
    /// Stays null until Setup runs, so calling Execute first fails with a null reference.
    /// </summary>
    V_ObjectAction_Teleport objectActionTeleport;

    public UnitActionSingle_Teleport() {
        type = Type.Teleport;
        params_position = new VariableParam {
            paramName = "Teleport Position",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
    }

    public UnitActionSingle_Teleport(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_position = VariableParam.Load(splitString[1]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_position.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        // The editor offers either a variable name restricted to Position variables or a fixed
        // vector stored in defaultValue.
        paramList.Add(new ParamInfo_VarVal {
            paramInfoVar = new ParamInfo_VariableName {
                name = Localization.GetString(Localization.Key.TeleportPosition),
                GetValFunc = () => params_position.variableName,
                SetValFunc = (_s) => params_position.variableName = _s,
                validVariableTypeArr = new VariableObject.Type[] {
                    VariableObject.Type.Position,
                },
            },
            paramInfoVal = new ParamInfo_Position {
                name = Localization.GetString(Localization.Key.TeleportPosition),
                GetValFunc = () => (Vector3)params_position.defaultValue,
                SetValFunc = (Vector3 vec) => params_position.defaultValue = vec,
            },
        });
        return paramList;
    }

    public override void Setup(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        objectActionTeleport = new V_ObjectAction_Teleport(
            unitObject,
            unitObject.GetLogic<V_IObjectWalker>()
        );
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // The value is unboxed straight to Vector3, so a linked variable of another type throws
        // InvalidCastException.
        Vector3 teleportPos = (Vector3)params_position.GetValue(GetVariableFunc);
        objectActionTeleport.Teleport(teleportPos);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_position.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
