/*
 * Collects up to a maximum number of targets within range, taken from friendly or enemy teams
 * relative to the acting unit, and stores them in a V_Object_List variable. Four params are used:
 * range (default 50), maximum count (default 20), target team type (stored as an int, default 0)
 * and the output list. Execute turns the relative team choice into an absolute team set and calls
 * V_ObjectFunc_Targeting.GetAllTargets. The save layout puts the newer fields after the output,
 * and loading pads a missing fifth slot so four-slot saves still load.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_TargetingGetTargetList : UnitActionCodeBlockSingle {
    public VariableParam params_range;
    public VariableParam params_maxTargetAmount;
    public VariableParam params_targetType;
    public VariableParam return_targetObjectList;
    
    public UnitActionSingle_TargetingGetTargetList() {
        type = Type.TargetingGetTargetList;

        params_range = new VariableParam() { paramName = "Range", variableType = VariableObject.Type.Float, defaultValue = 50f };
        params_maxTargetAmount = new VariableParam() { paramName = "Max Target Amount", variableType = VariableObject.Type.Int, defaultValue = 20 };
        // The team type is stored as an Int holding a Team.TargetTeamType value, which keeps it
        // saveable like any other int param.
        params_targetType = new VariableParam() { paramName = "Target Type", variableType = VariableObject.Type.Int, defaultValue = 0 };
        return_targetObjectList = new VariableParam() { paramName = "Return: Target List", variableType = VariableObject.Type.V_Object_List };
    }
    public UnitActionSingle_TargetingGetTargetList(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        // The slots are type, range, output, max amount, target type. This is not declaration
        // order, but it matches Save and must stay that way.
        type = (Type)int.Parse(saveArr[0]);
        params_range = VariableParam.Load(saveArr[1]);
        return_targetObjectList = VariableParam.Load(saveArr[2]);
        params_maxTargetAmount = VariableParam.Load(saveArr[3]);
        // If the save has no slot 4, a default Target Type save string (Int, 0) is supplied so the
        // Load below has something to read.
        MyUtils.StringArrPushIfIndex(4, ref saveArr, VariableParam.GetDefaultSaveString("Target Type", VariableObject.Type.Int, 0));
        params_targetType = VariableParam.Load(saveArr[4]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_range.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_maxTargetAmount.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_targetObjectList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Range, params_range, 0f, 999f));
        // The editor bounds of 1–999 mean the maximum count can never be set to zero.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.MaximumTargets, params_maxTargetAmount, 1, 999));
        // The picker offers only Friendlies and Enemies. The getter and setter convert between the
        // enum and the int kept in defaultValue, so the choice is saved as a plain int.
        paramInfoList.Add(new ParamInfo_Enum() {
            name = Localization.GetString(Localization.Key.TargetTeamType), GetValFunc = () => { return (Team.TargetTeamType)(int)params_targetType.defaultValue; }, SetValFunc = (object obj) => { params_targetType.defaultValue = (int)obj; },
            enumType = typeof(Team.TargetTeamType), validEnumTypes = new int[] { (int)Team.TargetTeamType.Friendlies, (int)Team.TargetTeamType.Enemies }, GetEnumString = Team.GetTargetTeamTypeString,
        });
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.TargetList)), GetValFunc = () => { return return_targetObjectList.variableName; }, SetValFunc = (string _s) => { return_targetObjectList.variableName = _s;},
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object_List }
        });
        
        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        float range = (float)params_range.GetValue(GetVariableFunc);
        int maxTargetAmount = (int)params_maxTargetAmount.GetValue(GetVariableFunc);
        // The boxed value is unboxed to int before being converted to the enum, matching how the
        // setter above stores it.
        Team.TargetTeamType targetTeamType = (Team.TargetTeamType)(int)params_targetType.GetValue(GetVariableFunc);
        // The relative choice is turned into a concrete team set based on the unit's own team, so
        // the same saved setting works for units on any team.
        Team.Combined targetTeamCombined = Team.GetTargetTeamCombined(unitObject.GetTeam(), targetTeamType);
        // The maximum count caps how many entries GetAllTargets returns.
        List<V_Object> targetList = V_ObjectFunc_Targeting.GetAllTargets(unitObject, targetTeamCombined, unitObject.GetLogic<V_ITarget_Actor>(), range, maxTargetAmount);
        // The list is written to the named output variable through the caller's lookup.
        return_targetObjectList.SetValue(GetVariableFunc, targetList);
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_range.Save(),
            return_targetObjectList.Save(),
            params_maxTargetAmount.Save(),
            params_targetType.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
