/*
 * Runs a code block chosen as a parameter on the same unit, handing it the caller's variable
 * lookup so the inner block can resolve the caller's variables. The save format keeps three slots;
 * slot 1 is written as a placeholder and is skipped on load.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// ExecuteCodeBlock codeBlockSingle
// Executes the selected code block
// params: codeBlock
// return: ---
public class UnitActionSingle_ExecuteCodeBlock : UnitActionCodeBlockSingle {

    public VariableParam params_codeBlock;

    public UnitActionSingle_ExecuteCodeBlock() {
        type = Type.ExecuteCodeBlock;
        params_codeBlock = new VariableParam() { paramName = "Code Block", variableType = VariableObject.Type.CodeBlock };
    }

    public UnitActionSingle_ExecuteCodeBlock(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(saveArr[0]);
        // Slot 2 holds the code block param. Slot 1 is the "-" placeholder written by Save and is
        // never read.
        params_codeBlock = VariableParam.Load(saveArr[2]);
    }

    public override bool IsValid(out string message) {
        // Only the stored default is checked, so a block picked in the editor passes. A block that
        // would be resolved through a variable at run time plays no part in this check.
        if (params_codeBlock.defaultValue == null) {
            message = "Code Block is null!";
            return false;
        }
        message = string.Empty;
        return true;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.CodeBlock),
            GetValFunc = () => {
                // The editor reads and writes the block directly through defaultValue, not through
                // a variable name.
                return (UnitActionCodeBlock)params_codeBlock.defaultValue;
            },
            SetValFunc = (UnitActionCodeBlock codeBlock) => {
                params_codeBlock.defaultValue = codeBlock;
            },
        });

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_codeBlock.GetValue(GetVariableFunc);
        if (codeBlock != null) {
            // The caller's lookup is set as the secondary lookup before Setup and Execute run, in
            // that order. If GetValue resolves to null, the whole step is skipped.
            codeBlock.GetVariableFuncSecondary = GetVariableFunc;
            codeBlock.Setup(unitObject);
            codeBlock.Execute(unitObject);
        }
    }

    public override string Save() {
        string[] saveArr = new string[3];
        saveArr[0] = "" + (int)type;
        saveArr[1] = "-"; // "Single" no longer looks for a next codeBlock
        saveArr[2] = params_codeBlock.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
