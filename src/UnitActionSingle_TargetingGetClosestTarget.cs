/*
 * Finds the closest target within a range of the acting unit and writes it into a V_Object
 * variable. Range is a float param with a default of 50. The return param only names the variable
 * that receives the result. Execute passes the unit, its own team and its V_ITarget_Actor logic to
 * V_ObjectFunc_Targeting.GetClosestTarget, then stores whatever comes back through the caller's
 * lookup. Save and the string constructor share a three-slot layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_TargetingGetClosestTarget : UnitActionCodeBlockSingle {
    public VariableParam params_range;
    public VariableParam return_targetObject;

    public UnitActionSingle_TargetingGetClosestTarget() {
        type = Type.TargetingGetClosestTarget;

        params_range = new VariableParam() { paramName = "Range", variableType = VariableObject.Type.Float, defaultValue = 50f };
        // This param is an output: it has no default value, and only its variable name is used to
        // know where to write.
        return_targetObject = new VariableParam() { paramName = "Return: Closest Target", variableType = VariableObject.Type.V_Object };
    }
    public UnitActionSingle_TargetingGetClosestTarget(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        // The slots are type, range, return; Save writes them in the same order.
        type = (Type)int.Parse(saveArr[0]);
        params_range = VariableParam.Load(saveArr[1]);
        return_targetObject = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_range.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // Range uses a paired control: a variable picker limited to Float variables, plus a
        // literal value between 0 and 999 stored in defaultValue. The user can bind the range to a
        // variable or type it in.
        paramInfoList.Add(new ParamInfo_VarVal() {
            paramInfoVar = new ParamInfo_VariableName() {
                name = Localization.GetString(Localization.Key.Range), GetValFunc = () => { return params_range.variableName; }, SetValFunc = (string _s) => { params_range.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.Float }
            },
            paramInfoVal = new ParamInfo_Float() { name = Localization.GetString(Localization.Key.Range), minValue=0f, maxValue=999f, GetValFunc = () => { return (float)params_range.defaultValue; }, SetValFunc = (float _f) => { params_range.defaultValue = _f; } }
        });
        // The result can only be bound to a variable name, filtered to V_Object, because a return
        // needs a destination to be written to.
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.ClosestTarget)), GetValFunc = () => { return return_targetObject.variableName; }, SetValFunc = (string _s) => { return_targetObject.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object }
        });

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        float range = (float)params_range.GetValue(GetVariableFunc);
        // The unit's own team is passed in, and GetClosestTarget decides how candidates are
        // filtered against it; the range is read fresh on each call.
        V_Object target = V_ObjectFunc_Targeting.GetClosestTarget(unitObject, unitObject.GetTeam(), unitObject.GetLogic<V_ITarget_Actor>(), range);
        // The result goes back through the same lookup, so later actions that read the named
        // variable see this target.
        return_targetObject.SetValue(GetVariableFunc, target);
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_range.Save(),
            return_targetObject.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
