/*
 * Stuns a target object with a given intensity. The target is chosen in the editor by variable
 * name, and the intensity is a float param limited to 0–999. Execute resolves both params through
 * the caller's lookup and calls GetStunned on the target's V_IStun_Actee logic. Nothing happens if
 * the target resolves to null or has no such logic. Save and the string constructor share one
 * three-slot layout: type, target, intensity.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_TargetStun : UnitActionCodeBlockSingle {
    public VariableParam params_targetObject;
    public VariableParam params_intensity;

    public UnitActionSingle_TargetStun() {
        type = Type.TargetStun;

        params_targetObject = new VariableParam() { paramName = "Target Object", variableType = VariableObject.Type.V_Object };
        // A fresh action stuns with intensity 1 until the user edits it.
        params_intensity = new VariableParam() { paramName = "Intensity", variableType = VariableObject.Type.Float, defaultValue = 1f };
    }
    public UnitActionSingle_TargetStun(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObject = VariableParam.Load(saveArr[1]);
        params_intensity = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_intensity.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The target is offered only as a variable name, filtered to V_Object variables, because
        // an object cannot be typed in as a literal.
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.TargetObject), GetValFunc = () => { return params_targetObject.variableName; }, SetValFunc = (string _s) => { params_targetObject.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object }
        });
        // 0 and 999 are passed as the editor's lower and upper bounds for the intensity.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Intensity, params_intensity, 0f, 999f));

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        // The target is resolved again on each Execute, so a variable holding it can point at a
        // different object between runs.
        V_Object targetObject = (V_Object)params_targetObject.GetValue(GetVariableFunc);
        if (targetObject != null) {
            Vector3 dir = (targetObject.GetPosition() - unitObject.GetPosition()).normalized;
            float intensity = (float)params_intensity.GetValue(GetVariableFunc);
            // The null-conditional call skips targets whose GetLogic returns null, so objects that
            // cannot be stunned are ignored without error.
            targetObject.GetLogic<V_IStun_Actee>()?.GetStunned(intensity);
        }
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_targetObject.Save(),
            params_intensity.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
