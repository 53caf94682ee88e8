/*
 * Combines a list of child conditions into one And or Or group. Setup passes the unit down to
 * every child so each child can resolve its variables. GetCondition asks each child for its
 * V_ICondition and wraps the results in a V_ConditionGroup of the chosen kind. The group saves its
 * kind and its child list as two VariableParam fields after the base type and name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Condition Group (And / Or)
 * */
public class UnitActionCondition_ConditionGroup : UnitActionCondition {

    /// <summary>
    /// Holds the ConditionType as an int, And (0) by default.
    /// </summary>
    public VariableParam params_type;
    /// <summary>
    /// Holds a List&lt;UnitActionCondition&gt;, empty by default.
    /// </summary>
    public VariableParam params_conditionList;


    public UnitActionCondition_ConditionGroup() {
        type = Type.ConditionGroup;
        this.params_conditionList = new VariableParam {
            paramName = "Condition List",
            variableType = VariableObject.Type.Condition_List,
            defaultValue = new List<UnitActionCondition>(),
        };
        params_type = new VariableParam {
            paramName = "Condition Type",
            variableType = VariableObject.Type.Int,
            defaultValue = (int)ConditionType.And,
        };
    }

    /// <summary>
    /// Field order matches Save: type, name, group kind, child list.
    /// </summary>
    public UnitActionCondition_ConditionGroup(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = (Type)int.Parse(dataArr[0]);
        nameReadable = dataArr[1];
        params_type = VariableParam.Load(dataArr[2]);
        this.params_conditionList = VariableParam.Load(dataArr[3]);
    }

    /// <summary>
    /// Relinks the child list param so its references resolve against the given lists.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_conditionList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The editor reads and writes the stored default directly and offers only And and Or.
        paramInfoList.Add(
            new ParamInfo_Enum() {
                name = Localization.GetString(Localization.Key.ConditionType),
                GetValFunc = () => (ConditionType)((int)params_type.defaultValue),
                SetValFunc = (_i) => params_type.defaultValue = ((ConditionType)(int)_i),
                enumType = typeof(ConditionType),
                validEnumTypes = new int[] { (int)ConditionType.And, (int)ConditionType.Or },
            }
        );

        paramInfoList.Add(ParamInfo.CreateParamInfo_ConditionList(params_conditionList));

        return paramInfoList;
    }

    public override V_ICondition GetCondition(V_Object unitObject) {
        // The kind and the list are read once, when the condition is built.
        ConditionType conditionType = (ConditionType)((int)params_type.GetValue(GetVariable));
        List<UnitActionCondition> conditionList = (List<UnitActionCondition>)params_conditionList.GetValue(GetVariable);
        // With no list at all, the group passes unconditionally.
        if(conditionList == null) {
            return V_Condition.GetAlwaysTrue();
        }
        List<V_ICondition> conditionList_new = new List<V_ICondition>();
        foreach(UnitActionCondition condition in conditionList) {
            // Calls each child's GetCondition, not TestCondition, to collect the inner conditions.
            conditionList_new.Add(condition.GetCondition(unitObject));
        }

        V_ConditionGroup.Type con_type;
        switch (conditionType) {
        // Any value other than Or, including one outside the enum, produces an And group.
        default:
        case ConditionType.And:
            con_type = V_ConditionGroup.Type.And;
            break;
        case ConditionType.Or:
            con_type = V_ConditionGroup.Type.Or;
            break;
        }

        return new V_ConditionGroup(con_type, conditionList_new);
    }

    /// <summary>
    /// Calls base Setup first so this group's GetVariable works when reading the list; then each
    /// child binds to the same unit.
    /// </summary>
    public override void Setup(V_Object unitObject) {
        base.Setup(unitObject);
        List<UnitActionCondition> conditionList = (List<UnitActionCondition>)params_conditionList.GetValue(GetVariable);
        if (conditionList != null) {
            foreach (UnitActionCondition condition in conditionList) {
                condition.Setup(unitObject);
            }
        }
    }

    /// <summary>
    /// This order must match the string constructor's indices 2 and 3.
    /// </summary>
    public override string Save() {
        string[] dataArr = new[] {
            (int)type + "",
            nameReadable,
            params_type.Save(),
            params_conditionList.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }

    public enum ConditionType {
        And,
        Or,
    }
}
