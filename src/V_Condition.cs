/*
 * Wraps a bool-returning function as a V_ICondition, optionally negated, and offers shared
 * always-true and always-false instances.
 */
using System;

/*
 * Condition
 * */
public class V_Condition : V_ICondition {

    private Func<bool> TestConditionFunc;
    /// <summary>
    /// When set, TestCondition returns the opposite of the function's result.
    /// </summary>
    private bool NOT;

    public V_Condition(Func<bool> TestConditionFunc, bool NOT = false) {
        this.TestConditionFunc = TestConditionFunc;
        this.NOT = NOT;
    }

    public bool TestCondition() {
        if (NOT) {
            return !TestConditionFunc();
        } else {
            return TestConditionFunc();
        }
    }

    /// <summary>
    /// Created on first request and then reused, so every caller gets the same instance.
    /// </summary>
    private static V_ICondition alwaysTrue;
    private static V_ICondition alwaysFalse;
    public static V_ICondition GetAlwaysTrue() {
        if (alwaysTrue == null) alwaysTrue = new V_Condition(() => { return true; });
        return alwaysTrue;
    }
    public static V_ICondition GetAlwaysFalse() {
        if (alwaysFalse == null) alwaysFalse = new V_Condition(() => { return false; });
        return alwaysFalse;
    }

}
