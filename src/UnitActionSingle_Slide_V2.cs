/*
 * Code block step that pushes one or more objects a set distance along a direction at a given
 * speed, and can run a code block when each slide ends. Execute resolves the target list. For
 * every living target with a health system, it replaces any running slide with a new
 * V_ObjectLogic_Slide that moves the object through its walker's TeleportTo and GetPosition. The
 * completion callback looks up and runs its code block only when it is called, using the same
 * variable lookup as the step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Slide
 * */
public class UnitActionSingle_Slide_V2 : UnitActionCodeBlockSingle {

    /// <summary>
    /// Accepts either one object or a list; GetObjectList turns both into a list.
    /// </summary>
    public VariableParam    params_targetObjectOrList;
    public VariableParam    params_dir;
    public VariableParam    params_distance;
    public VariableParam    params_speed;
    public VariableParam    params_onSlideComplete_codeBlock;

    public UnitActionSingle_Slide_V2() {
        type = Type.Slide_V2;

        params_targetObjectOrList = new VariableParam{
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object_SingleOrList,
        };
        // Default direction points along +x; with the default distance of 40, a target at (10, 5,
        // 0) is sent to (50, 5, 0).
        params_dir = new VariableParam{
            paramName = "Direction",
            variableType = VariableObject.Type.Position,
            defaultValue = new Vector3(1f, 0f),
        };
        params_distance = new VariableParam{
            paramName = "Distance",
            variableType = VariableObject.Type.Float,
            defaultValue = 40f,
        };
        // Default speed 10, editable from 0.1 to 999.
        params_speed = new VariableParam {
            paramName = "Speed",
            variableType = VariableObject.Type.Float,
            defaultValue = 10f,
        };
        params_onSlideComplete_codeBlock = new VariableParam {
            paramName = "OnSlideComplete CodeBlock",
            variableType = VariableObject.Type.CodeBlock,
        };
    }

    /// <summary>
    /// Fields 1 to 5 follow Save: target, direction, distance, speed, completion block.
    /// </summary>
    public UnitActionSingle_Slide_V2(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        params_targetObjectOrList = VariableParam.Load(dataArr[1]);
        params_dir = VariableParam.Load(dataArr[2]);
        params_distance = VariableParam.Load(dataArr[3]);
        params_speed = VariableParam.Load(dataArr[4]);
        params_onSlideComplete_codeBlock = VariableParam.Load(dataArr[5]);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObjectOrList));

        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Direction, params_dir));
        // Distance is editable from 1 to 999.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 1f, 999f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Speed, params_speed, 0.1f, 999f));
        paramInfoList.Add(ParamInfo.CreateParamInfo_CodeBlock(Localization.Key.OnSlideComplete, params_onSlideComplete_codeBlock));
        return paramInfoList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectOrList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> targetObjectList = params_targetObjectOrList.GetObjectList(GetVariableFunc);
        if (targetObjectList != null) {
            foreach (V_Object targetObject in targetObjectList) {
                // Direction, distance and speed are resolved again for each target.
                Vector3 dir = (Vector3)params_dir.GetValue(GetVariableFunc);
                float distance = (float)params_distance.GetValue(GetVariableFunc);
                float speed = (float)params_speed.GetValue(GetVariableFunc);
                // The code block is looked up when the slide ends, not now, so it uses whatever
                // the variable holds at that time; Setup runs before Execute on each call.
                Action OnSlideComplete = () => {
                    UnitActionCodeBlock onSlideComplete = (UnitActionCodeBlock)params_onSlideComplete_codeBlock.GetValue(GetVariableFunc);
                    if (onSlideComplete != null) {
                        // Gives the block the outer lookup so it can read the same variables as
                        // this step.
                        onSlideComplete.GetVariableFuncSecondary = GetVariableFunc;
                        onSlideComplete.Setup(unitObject);
                        onSlideComplete.Execute(unitObject);
                    }
                };
                // Null targets, targets without a V_HealthSystem and dead targets are skipped.
                if (targetObject != null && targetObject.GetLogic<V_HealthSystem>() != null && !targetObject.GetLogic<V_HealthSystem>().IsDead()) {
                    // The destination is computed once from the current position; the direction is
                    // not normalized, so its length scales the distance, e.g. (2, 0, 0) with
                    // distance 40 moves the target 80.
                    Vector3 posTo = targetObject.GetPosition() + dir * distance;
                    V_IObjectWalker objectWalker = targetObject.GetLogic<V_IObjectWalker>();
                    V_ObjectLogic_Slide existingSlide = targetObject.GetLogic<V_ObjectLogic_Slide>();
                    // Any existing slide on the target is ended before the new one is added.
                    if (existingSlide != null) {
                        existingSlide.ForceDestroySelf();
                    }
                    // The walker's TeleportTo and GetPosition are passed as delegates for moving
                    // and reading the object, and the slide is attached under the target's super
                    // logic.
                    targetObject.AddActiveLogic(new V_ObjectLogic_Slide(targetObject, objectWalker.TeleportTo, objectWalker.GetPosition, posTo, speed, OnSlideComplete, targetObject.GetSuperLogic(), 990));
                }
            }
        }
    }

    /// <summary>
    /// The order must match the string constructor's indices 1 to 5.
    /// </summary>
    public override string Save() {
        string[] dataArr = new string[] {
            (int)type + "",
            params_targetObjectOrList.Save(),
            params_dir.Save(),
            params_distance.Save(),
            params_speed.Save(),
            params_onSlideComplete_codeBlock.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODEBLOCKSINGLE");
    }
}
