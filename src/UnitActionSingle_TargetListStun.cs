/*
 * Stuns each target in a list that has stun logic, with an intensity that can be fixed or taken
 * from a variable. Execute walks the list once and calls the stun logic on each qualifying entry;
 * there is no completion callback. Save and the string constructor share a three-slot order: type,
 * target list, intensity.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// TargetListStun codeBlockSingle
// Stun all V_Objects in list that has V_IStun_Actee logic.
// params: targetObjectList, intensity
// return: ---
public class UnitActionSingle_TargetListStun : UnitActionCodeBlockSingle {

    public VariableParam params_targetObjectList;
    public VariableParam params_intensity;

    public UnitActionSingle_TargetListStun() {
        type = Type.TargetListStun;
        params_targetObjectList  = new VariableParam() { paramName = "Target Object List", variableType = VariableObject.Type.V_Object_List };
        // Intensity defaults to 1 and can be edited from 0 to 999.
        params_intensity         = new VariableParam() { paramName = "Intensity", variableType = VariableObject.Type.Float, defaultValue = 1f };
    }

    public UnitActionSingle_TargetListStun(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectList = VariableParam.Load(saveArr[1]);
        params_intensity = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_intensity.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.TargetObjectList),
            GetValFunc = () => { return params_targetObjectList.variableName; },
            SetValFunc = (string _s) => { params_targetObjectList.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object_List },
        });

        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Intensity, params_intensity, 0f, 999f));

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // A null list makes the block do nothing.
        List<V_Object> targetObjectList = (List<V_Object>)params_targetObjectList.GetValue(GetVariableFunc);
        // Only run if targetObjectList is not null

        if (targetObjectList != null) {
            // Loop through all targets
            foreach (V_Object targetObject in targetObjectList) {
                // Intensity is resolved again through the variable lookup for every entry,
                // including entries that are skipped below.
                float intensity = (float)params_intensity.GetValue(GetVariableFunc);

                // Apply stun for current object
                if (targetObject != null && targetObject.GetLogic<V_IStun_Actee>() != null) {
                    // Unlike the knockback block, this has no health or death check: every
                    // non-null entry with stun logic is stunned.
                    targetObject.GetLogic<V_IStun_Actee>().GetStunned(intensity);
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[3];
        saveArr[0] = "" + (int)type;
        saveArr[1] = params_targetObjectList.Save();
        saveArr[2] = params_intensity.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
