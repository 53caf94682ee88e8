/*
 * Condition that counts targets within a range and compares the count with an amount using a
 * chosen comparison. GetCondition resolves range and amount once and builds a
 * V_ObjectFunc_Targeting for the unit. It returns a V_Condition whose delegate counts targets
 * again on every test. The comparison kind is stored as an int, and the editor offers only the
 * compare types valid for Int variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitActionCondition_TestTargetAmountInRange : UnitActionCondition {

    public VariableParam params_range;
    public VariableParam params_compareType;
    public VariableParam params_amount;

    public UnitActionCondition_TestTargetAmountInRange() {
        type = Type.TestTargetAmountInRange;
        params_range = new VariableParam {
            paramName = "Range",
            variableType = VariableObject.Type.Float,
            defaultValue = 50f,
        };
        // The default is the raw integer 3, cast to CompareType where it is used.
        params_compareType = new VariableParam {
            paramName = "Compare Type",
            variableType = VariableObject.Type.Int,
            defaultValue = 3,
        };
        params_amount = new VariableParam {
            paramName = "Amount",
            variableType = VariableObject.Type.Int,
            defaultValue = 5,
        };
    }

    /// <summary>
    /// Field order is range, amount, compare type, matching Save; the editor shows them in a
    /// different order, so tie the indices to Save and not to the UI.
    /// </summary>
    public UnitActionCondition_TestTargetAmountInRange(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        nameReadable = dataArr[1];
        params_range = VariableParam.Load(dataArr[2]);
        params_amount = VariableParam.Load(dataArr[3]);
        params_compareType = VariableParam.Load(dataArr[4]);
    }

    /// <summary>
    /// Relinks the range and amount params.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_range.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_amount.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Range, params_range, 0f, 999f));

        // Converts the Int compare types to their integer values so the enum editor accepts only
        // those.
        VariableObject.CompareType[] compareTypeArr = VariableObject.GetValidCompareTypeArr(VariableObject.Type.Int);
        List<int> validCompareTypeList = new List<int>();
        foreach (VariableObject.CompareType compareType in compareTypeArr) {
            validCompareTypeList.Add((int)compareType);
        }
        paramInfoList.Add(
            new ParamInfo_Enum() {
                name = Localization.GetString(Localization.Key.CompareType),
                GetValFunc = () => {
                    // Reads and writes the stored default directly rather than going through a
                    // variable.
                    return (VariableObject.CompareType)((int)params_compareType.defaultValue);
                },
                SetValFunc = (obj) => {
                    params_compareType.defaultValue = ((int)obj);
                },
                enumType = typeof(VariableObject.CompareType),
                validEnumTypes = validCompareTypeList.ToArray(),
                GetEnumString = (enumInt) => VariableObject.GetCompareTypeString((VariableObject.CompareType)enumInt),
            }
        );

        // Here the amount may be 0, while HasTargetAmountInRange sets its minimum to 1.
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.Amount, params_amount, 0, 999));
        return paramInfoList;
    }

    public override V_ICondition GetCondition(V_Object unitObject) {
        float range = (float)params_range.GetValue(GetVariable);
        int amount = (int)params_amount.GetValue(GetVariable);
        // Uses the stored default value rather than GetValue, so the comparison kind is taken from
        // the saved setting alone.
        VariableObject.CompareType variableCompareType = (VariableObject.CompareType)((int)params_compareType.defaultValue);

        // Created once for each built condition; every delegate below reuses it.
        V_ObjectFunc_Targeting targeting = new V_ObjectFunc_Targeting(unitObject, unitObject.GetTeam(), unitObject.GetLogic<V_ITarget_Actor>(), range);

        switch (variableCompareType) {
        // Any compare type not listed here falls through to Number_Equals.
        default:
        case VariableObject.CompareType.Number_Equals:
            // Each test calls GetAllTargets again with amount + 5, e.g. 10 when the amount is 5,
            // and compares the returned count.
            return new V_Condition(delegate { return targeting.GetAllTargets(amount + 5).Count == amount; });
        case VariableObject.CompareType.Number_GreaterOrEqualThan:
            // With amount 5, this passes when the count is 5 or more.
            return new V_Condition(delegate { return targeting.GetAllTargets(amount + 5).Count >= amount; });
        case VariableObject.CompareType.Number_GreaterThan:
            return new V_Condition(delegate { return targeting.GetAllTargets(amount + 5).Count > amount; });
        case VariableObject.CompareType.Number_LessOrEqualThan:
            return new V_Condition(delegate { return targeting.GetAllTargets(amount + 5).Count <= amount; });
        case VariableObject.CompareType.Number_LessThan:
            return new V_Condition(delegate { return targeting.GetAllTargets(amount + 5).Count < amount; });
        }
    }

    /// <summary>
    /// The order must stay range, amount, compare type to match the string constructor.
    /// </summary>
    public override string Save() {
        string[] dataArr = new[] {
            (int)type + "",
            nameReadable,
            params_range.Save(),
            params_amount.Save(),
            params_compareType.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }

}
