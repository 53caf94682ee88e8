/*
 * Slides another object, chosen through a target param, along a direction for a distance at a
 * given speed, then runs an optional code block when that slide completes. Execute resolves the
 * target, builds the completion callback, clears any slide already on the target and adds a new
 * slide logic driven by the target's own walker. It matches the self-slide block plus one extra
 * target slot, so Save and the string constructor use six slots in field order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// TargetSlide codeBlockSingle
// Makes the target V_Object slide to a certain distance in a direction
// params: targetObject, direction, distance, speed, onSlideComplete codeBlock
// return: ---
public class UnitActionSingle_TargetSlide : UnitActionCodeBlockSingle {

    public VariableParam params_targetObject;
    public VariableParam params_dir;
    public VariableParam params_distance;
    public VariableParam params_speed;
    public VariableParam params_onSlideComplete_codeBlock;

    public UnitActionSingle_TargetSlide() {
        type = Type.TargetSlide;
        // The target has no default and is chosen by variable name.
        params_targetObject         = new VariableParam() { paramName = "Target Object", variableType = VariableObject.Type.V_Object };
        params_dir                  = new VariableParam() { paramName = "Direction", variableType = VariableObject.Type.Position, defaultValue = new Vector3(1, 0) };
        params_distance             = new VariableParam() { paramName = "Distance", variableType = VariableObject.Type.Float, defaultValue = 40f };
        params_speed                = new VariableParam() { paramName = "Speed", variableType = VariableObject.Type.Float, defaultValue = 10f };
        params_onSlideComplete_codeBlock  = new VariableParam() { paramName = "OnSlideComplete CodeBlock", variableType = VariableObject.Type.CodeBlock };
    }

    public UnitActionSingle_TargetSlide(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(saveArr[0]);
        params_targetObject = VariableParam.Load(saveArr[1]);
        params_dir = VariableParam.Load(saveArr[2]);
        params_distance = VariableParam.Load(saveArr[3]);
        params_speed = VariableParam.Load(saveArr[4]);
        // Slot 5 holds the completion block; this order must match Save exactly.
        params_onSlideComplete_codeBlock = VariableParam.Load(saveArr[5]);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The target can be chosen by variable name only.
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObject));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Direction, params_dir));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 1f, 999f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Speed, params_speed, .1f, 999f));
        paramInfoList.Add(ParamInfo.CreateParamInfo_CodeBlock(Localization.Key.OnSlideComplete, params_onSlideComplete_codeBlock));

        return paramInfoList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // A null target ends Execute before any other param is read.
        V_Object targetObject = (V_Object)params_targetObject.GetValue(GetVariableFunc);
        if (targetObject != null) {
            Vector3 dir = (Vector3)params_dir.GetValue(GetVariableFunc);
            float distance = (float)params_distance.GetValue(GetVariableFunc);
            float speed = (float)params_speed.GetValue(GetVariableFunc);

            // The completion block is set up and executed with the acting unit, not the target,
            // and with the acting unit's variable lookup.
            Action onSlideCompleteCallback = () => {
                UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_onSlideComplete_codeBlock.GetValue(GetVariableFunc);
                if (codeBlock != null) {
                    codeBlock.GetVariableFuncSecondary = GetVariableFunc;
                    codeBlock.Setup(unitObject);
                    codeBlock.Execute(unitObject);
                }
            };


            if (targetObject != null && targetObject.GetLogic<V_HealthSystem>() != null && !targetObject.GetLogic<V_HealthSystem>().IsDead()) {
                // dir is not normalized. With the target at (0, 0), dir (0, 1) and distance 40
                // give (0, 40), while dir (0, 0.5) gives (0, 20).
                Vector3 slideToPosition = targetObject.GetPosition() + dir * distance;
                V_IObjectWalker objectWalker = targetObject.GetLogic<V_IObjectWalker>();
                // An existing slide on the target is force-destroyed even when the target has no
                // walker. In that case Execute ends a slide without starting a new one.
                V_ObjectLogic_Slide objectLogicSlide = targetObject.GetLogic<V_ObjectLogic_Slide>();
                if (objectLogicSlide != null) {
                    objectLogicSlide.ForceDestroySelf();
                }

                // Targets without a V_IObjectWalker are skipped and do not slide.
                if (objectWalker != null) {
                    // The slide logic is attached to the target and uses the target's super logic,
                    // so it belongs to the target rather than to the acting unit.
                    targetObject.AddActiveLogic(new V_ObjectLogic_Slide(targetObject, objectWalker.TeleportTo, objectWalker.GetPosition, slideToPosition, speed, onSlideCompleteCallback, targetObject.GetSuperLogic(), 990, 5f));
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[6];
        saveArr[0] = "" + (int)type;
        saveArr[1] = params_targetObject.Save();
        saveArr[2] = params_dir.Save();
        saveArr[3] = params_distance.Save();
        saveArr[4] = params_speed.Save();
        saveArr[5] = params_onSlideComplete_codeBlock.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
