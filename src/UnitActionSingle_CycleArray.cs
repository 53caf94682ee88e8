/*
 * Code block step that loops over a list of objects, writes each one into an iterator variable and
 * then runs an inner code block once per element. The inner block gets the outer variable lookup
 * as its secondary lookup. It can therefore read the iterator and any other variable the outer
 * block sees. The step saves as a CODEBLOCKSINGLE entry holding the type and three VariableParams,
 * without a readable name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_CycleArray : UnitActionCodeBlockSingle {

    public VariableParam params_list;
    public VariableParam   params_iteratorVariable;
    public VariableParam   params_codeBlock;

    public UnitActionSingle_CycleArray() : base() {
        type = Type.CycleArray;
        // None of the three params sets a default value, so the list, the iterator and the code
        // block are all chosen by the user.
        params_list = new VariableParam {
            paramName = "Target Object List",
            variableType = VariableObject.Type.V_Object_List,
        };
        params_iteratorVariable = new VariableParam {
            paramName = "Iterator Variable",
            variableType = VariableObject.Type.V_Object,
        };
        params_codeBlock = new VariableParam {
            paramName = "Code Block",
            variableType = VariableObject.Type.CodeBlock,
        };
    }

    /// <summary>
    /// Field order is list, iterator, code block, matching Save.
    /// </summary>
    public UnitActionSingle_CycleArray(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        params_list = VariableParam.Load(dataArr[1]);
        params_iteratorVariable = VariableParam.Load(dataArr[2]);
        params_codeBlock = VariableParam.Load(dataArr[3]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_list.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_iteratorVariable.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObjectList, params_list));
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.IteratorVariable, params_iteratorVariable));
        paramInfoList.Add(ParamInfo.CreateParamInfo_CodeBlock(Localization.Key.CodeBlock, params_codeBlock));

        return paramInfoList;
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // Both are resolved once before the loop, so the same inner block instance runs for every
        // element.
        UnitActionCodeBlock innerBlock = (UnitActionCodeBlock)params_codeBlock.GetValue(GetVariableFunc);
        List<V_Object> list = (List<V_Object>)params_list.GetValue(GetVariableFunc);

        // A null list or a null block skips the step; an empty list runs the block zero times.
        if (list != null && innerBlock != null) {
            foreach (V_Object current in list) {

                // Written before the inner block runs so the block sees the current element.
                params_iteratorVariable.SetValue(GetVariableFunc, current);

                //Setup Inner CodeBlock
                innerBlock.GetVariableFuncSecondary = GetVariableFunc;
                // Setup runs again for every element, then Execute.
                innerBlock.Setup(unitObject);
                innerBlock.Execute(unitObject);
            }
        }
    }

    public override string Save() {
        string[] dataArr = new string[] {
            (int)type + "",
            params_list.Save(),
            params_iteratorVariable.Save(),
            params_codeBlock.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODEBLOCKSINGLE");
    }
}
