/*
 * Spawns a preset dash effect animation at a position, pointed along a direction and stretched by
 * a distance, using values read when the block executes. The default constructor sets a zero
 * position and direction, a distance of 20 and a frame rate of 1. The string constructor and Save
 * keep these four parameters in one order. RefreshLinks re-resolves each one, and GetParamInfoList
 * exposes them, limiting distance to 0 through 999 and frame rate to 0 through 10.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_SpawnPresetAnim_EffectDash : UnitActionCodeBlockSingle {
    public VariableParam params_pos;
    public VariableParam params_dir;
    public VariableParam params_distance;
    public VariableParam params_frameRate;

    public UnitActionSingle_SpawnPresetAnim_EffectDash() {
        type = Type.SpawnPresetAnim_EffectDash;
        params_pos = new VariableParam {
            paramName = "Position",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
        params_dir = new VariableParam {
            paramName = "Direction",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
        params_distance = new VariableParam {
            paramName = "Distance",
            variableType = VariableObject.Type.Float,
            defaultValue = 20f,
        };
        params_frameRate = new VariableParam {
            paramName = "Frame Rate",
            variableType = VariableObject.Type.Float,
            defaultValue = 1f,
        };
    }

    /// <summary>
    /// Entries 1 to 4 are position, direction, distance and frame rate, in the order Save writes
    /// them.
    /// </summary>
    public UnitActionSingle_SpawnPresetAnim_EffectDash(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_pos = VariableParam.Load(splitString[1]);
        params_dir = VariableParam.Load(splitString[2]);
        params_distance = VariableParam.Load(splitString[3]);
        params_frameRate = VariableParam.Load(splitString[4]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_pos.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_frameRate.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Position, params_pos));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Direction, params_dir));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 0, 999f));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.FrameRate, params_frameRate, 0, 10f));
        return paramList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // All four values are unboxed to their exact types, so a linked variable of another type
        // throws InvalidCastException.
        Vector3 pos = (Vector3)params_pos.GetValue(GetVariableFunc);
        Vector3 dir = (Vector3)params_dir.GetValue(GetVariableFunc);
        float distance = (float)params_distance.GetValue(GetVariableFunc);
        float frameRate = (float)params_frameRate.GetValue(GetVariableFunc);

        // Only x and y of the direction are kept, with z forced to 0. The X scale is distance
        // divided by 10, so the default distance of 20 gives a scale of (2,1,1) and a distance of
        // 40 gives (4,1,1).
        V_Object.CreateSkeletonPresetAnim(
            pos, SpriteHolder.instance.m_White,
            UnitAnimDefault.EffectDash, frameRate,
            new Vector3(dir.x, dir.y, 0f),
            new Vector3(distance / 10f, 1f, 1f),
            0
        );
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_pos.Save(),
            params_dir.Save(),
            params_distance.Save(),
            params_frameRate.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
