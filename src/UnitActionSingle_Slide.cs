/*
 * Starts a slide that carries the unit from its current position along a direction for a distance
 * at a given speed, then runs an optional code block when the slide finishes. Execute reads the
 * params, builds the completion callback, ends any slide already on the unit and adds a new slide
 * logic. The movement itself happens after Execute returns. Save and the string constructor keep
 * the same five-slot order as the field list.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// Slide codeBlockSingle
// Makes V_Object slide to a certain distance in a direction
// params: direction, distance, speed, onSlideComplete codeBlock
// return: ---
public class UnitActionSingle_Slide : UnitActionCodeBlockSingle {

    public VariableParam params_dir;
    public VariableParam params_distance;
    public VariableParam params_speed;
    public VariableParam params_onSlideComplete_codeBlock;

    public UnitActionSingle_Slide() {
        type = Type.Slide;
        params_dir                  = new VariableParam() { paramName = "Direction", variableType = VariableObject.Type.Position, defaultValue = new Vector3(1, 0) };
        params_distance             = new VariableParam() { paramName = "Distance", variableType = VariableObject.Type.Float, defaultValue = 40f };
        params_speed                = new VariableParam() { paramName = "Speed", variableType = VariableObject.Type.Float, defaultValue = 10f };
        // This param has no default. The callback runs a block only if one resolves when the slide
        // completes.
        params_onSlideComplete_codeBlock  = new VariableParam() { paramName = "OnSlideComplete CodeBlock", variableType = VariableObject.Type.CodeBlock };
    }

    public UnitActionSingle_Slide(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(saveArr[0]);
        params_dir = VariableParam.Load(saveArr[1]);
        params_distance = VariableParam.Load(saveArr[2]);
        params_speed = VariableParam.Load(saveArr[3]);
        params_onSlideComplete_codeBlock = VariableParam.Load(saveArr[4]);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Direction, params_dir));
        // The editor ranges are distance 1 to 999 and speed 0.1 to 999.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 1f, 999f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Speed, params_speed, .1f, 999f));
        paramInfoList.Add(ParamInfo.CreateParamInfo_CodeBlock(Localization.Key.OnSlideComplete, params_onSlideComplete_codeBlock));

        return paramInfoList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        Vector3 dir = (Vector3)params_dir.GetValue(GetVariableFunc);
        float distance = (float)params_distance.GetValue(GetVariableFunc);
        float speed = (float)params_speed.GetValue(GetVariableFunc);

        // The block is resolved inside the callback, when the slide completes. It therefore uses
        // whatever the param points to at that moment, not what it pointed to when Execute ran.
        Action onSlideCompleteCallback = () => {
            UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_onSlideComplete_codeBlock.GetValue(GetVariableFunc);
            if (codeBlock != null) {
                codeBlock.GetVariableFuncSecondary = GetVariableFunc;
                codeBlock.Setup(unitObject);
                codeBlock.Execute(unitObject);
            }
        };


        // A null unit, a unit without a health system, or a dead unit gets no slide, and its
        // completion block never runs.
        if (unitObject != null && unitObject.GetLogic<V_HealthSystem>() != null && !unitObject.GetLogic<V_HealthSystem>().IsDead()) {
            // dir is not normalized, so its length scales the distance. From (5, 0), dir (1, 0)
            // with distance 40 gives (45, 0), while dir (2, 0) gives (85, 0).
            Vector3 slideToPosition = unitObject.GetPosition() + dir * distance;
            V_IObjectWalker objectWalker = unitObject.GetLogic<V_IObjectWalker>();
            V_ObjectLogic_Slide objectLogicSlide = unitObject.GetLogic<V_ObjectLogic_Slide>();
            if (objectLogicSlide != null) {
                // Any slide logic already on the unit is force-destroyed before the new one is
                // added.
                objectLogicSlide.ForceDestroySelf();
            }

            // The slide receives the walker's TeleportTo and GetPosition as delegates for moving
            // and reading the unit, along with the unit's super logic.
            unitObject.AddActiveLogic(new V_ObjectLogic_Slide(unitObject, objectWalker.TeleportTo, objectWalker.GetPosition, slideToPosition, speed, onSlideCompleteCallback, unitObject.GetSuperLogic(), 990, 5f));
        }
    }

    public override string Save() {
        string[] saveArr = new string[5];
        saveArr[0] = "" + (int)type;
        saveArr[1] = params_dir.Save();
        saveArr[2] = params_distance.Save();
        saveArr[3] = params_speed.Save();
        saveArr[4] = params_onSlideComplete_codeBlock.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
