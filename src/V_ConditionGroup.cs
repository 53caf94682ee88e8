/*
 * Combines several V_ICondition objects into one that is true when all pass (And) or when any
 * passes (Or). Children are tested in list order, stopping at the first result that decides the
 * outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Condition Group
 * */
public class V_ConditionGroup : V_ICondition {

    public enum Type {
        And,
        Or
    }

    public List<V_ICondition> conditionList;
    private Type type;

    public V_ConditionGroup(Type type, params V_ICondition[] conditionArr) {
        this.type = type;
        conditionList = new List<V_ICondition>(conditionArr);
    }

    /// <summary>
    /// Uses the caller's list itself, so adding to either the list or the group changes both.
    /// </summary>
    public V_ConditionGroup(Type type, List<V_ICondition> conditionList) {
        this.type = type;
        this.conditionList = conditionList;
    }

    public void AddCondition(V_ICondition condition) {
        conditionList.Add(condition);
    }

    /// <summary>
    /// An empty group yields true for And and false for Or; any type value not listed falls into
    /// the And branch.
    /// </summary>
    public bool TestCondition() {
        switch (type) {
            default:
            case Type.And:
                bool testAnd = true;
                foreach (V_ICondition condition in conditionList) {
                    testAnd = testAnd && condition.TestCondition();
                    if (!testAnd) {
                        return testAnd;
                    }
                }
                return testAnd;
            case Type.Or:
                bool testOr = false;
                foreach (V_ICondition condition in conditionList) {
                    testOr = testOr || condition.TestCondition();
                    if (testOr) {
                        return testOr;
                    }
                }
                return testOr;

        }
    }
}
