/*
 * Triggers a camera shake from a unit action code block using an intensity and a timer value, each
 * of which can be read from a Float variable or a constant. The constructors and Save keep the two
 * parameters in the same order, and RefreshLinks re-resolves them. GetParamInfoList hands both
 * parameters to the editor with a range of 0 to 999.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_ShakeCamera : UnitActionCodeBlockSingle {
    public VariableParam params_intensity;
    public VariableParam params_timer;

    public UnitActionSingle_ShakeCamera() {
        type = Type.ShakeCamera;
        // Defaults are an intensity of 1 and a timer of 0.1, and neither parameter starts with a
        // variable name.
        params_intensity = new VariableParam {
            paramName = "Intensity",
            variableType = VariableObject.Type.Float,
            variableName = null,
            defaultValue = 1f,
        };
        params_timer = new VariableParam {
            paramName = "Timer",
            variableType = VariableObject.Type.Float,
            variableName = null,
            defaultValue = .1f,
        };
    }

    /// <summary>
    /// Entry 1 is intensity and entry 2 is timer, matching Save's order.
    /// </summary>
    public UnitActionSingle_ShakeCamera(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_intensity = VariableParam.Load(splitString[1]);
        params_timer = VariableParam.Load(splitString[2]);
    }

    public override void RefreshLinks(
        List<UnitAction> actionList,
        List<VariableObject> variableList,
        List<UnitActionCodeBlock> codeBlockList,
        List<UnitActionCondition> conditionList
        ) {
        params_intensity.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_timer.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Intensity, params_intensity, 0f, 999f));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Timer, params_timer, 0f, 999f));
        return paramList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        float intensity = (float)params_intensity.GetValue(GetVariableFunc);
        float timer = (float)params_timer.GetValue(GetVariableFunc);
        // The shake goes through a static call, so the result does not depend on unitObject.
        V_ObjectLogic_Camera_Fov.ShakeCamera(intensity, timer);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_intensity.Save(),
            params_timer.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
