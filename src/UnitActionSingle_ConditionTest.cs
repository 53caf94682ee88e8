/*
 * Runs a nested code block only when a condition holds for the acting unit. The condition and the
 * block are each held in a VariableParam. The parameterless constructor builds editor defaults,
 * and the string constructor rebuilds both params from the text that Save writes. GetParamInfoList
 * exposes them to the editor through getter and setter closures. At run time Setup prepares the
 * condition once; Execute then tests it on every call and, when it passes, hands the caller's
 * variable lookup to the block before setting the block up and running it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_ConditionTest : UnitActionCodeBlockSingle {
    public VariableParam params_condition;
    public VariableParam params_codeBlock;
    
    public UnitActionSingle_ConditionTest() {
        type = Type.ConditionTest;

        params_condition = new VariableParam() { paramName = "Condition", variableType = VariableObject.Type.Condition };
        params_codeBlock = new VariableParam() { paramName = "Code Block if Condition is True", variableType = VariableObject.Type.CodeBlock };
    }
    public UnitActionSingle_ConditionTest(string save) {
        // The slots are read as type, condition, code block; this must stay in the same order as
        // the array built in Save.
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_condition = VariableParam.Load(saveArr[1]);
        params_codeBlock = VariableParam.Load(saveArr[2]);
    }

    /// <summary>
    /// Both params are forwarded so each can update itself against the current action, variable,
    /// code block and condition lists.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_condition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The closures read and write defaultValue directly, so an edit in the editor changes the
        // stored condition itself; the getter casts, so defaultValue is expected to hold a
        // UnitActionCondition.
        paramInfoList.Add(new ParamInfo_Condition() { name = Localization.GetString(Localization.Key.Condition), GetValFunc = () => { return (UnitActionCondition)params_condition.defaultValue; }, SetValFunc = (UnitActionCondition condition) => { params_condition.defaultValue = condition; }, });
        paramInfoList.Add(new ParamInfo_CodeBlock() { name = Localization.GetString(Localization.Key.CodeBlock), GetValFunc = () => { return (UnitActionCodeBlock)params_codeBlock.defaultValue; }, SetValFunc = (UnitActionCodeBlock codeBlock) => { params_codeBlock.defaultValue = codeBlock; }, });

        return paramInfoList;
    }

    public override void Setup(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        // Only the condition is prepared here; the code block gets its own Setup inside Execute,
        // each time the condition passes.
        UnitActionCondition condition = (UnitActionCondition)params_condition.GetValue(GetVariableFunc);
        condition.Setup(unitObject);
    }
    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        // The condition is fetched through GetVariableFunc again rather than kept from Setup.
        UnitActionCondition condition = (UnitActionCondition)params_condition.GetValue(GetVariableFunc);
        if (condition.TestCondition(unitObject)) {
            var codeBlock = (UnitActionCodeBlock)params_codeBlock.GetValue(GetVariableFunc);
            if (codeBlock != null) {
                // The block receives the caller's lookup as its secondary source before Setup and
                // Execute, so both calls already see this unit's variables.
                codeBlock.GetVariableFuncSecondary = GetVariableFunc;

                codeBlock.Setup(unitObject);
                codeBlock.Execute(unitObject);
            }
        }
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_condition.Save(),
            params_codeBlock.Save(),
        };

        // The "CODEBLOCKSINGLE" endpoint tag must match the one the string constructor passes to
        // LoadStringWithEndpoints.
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
