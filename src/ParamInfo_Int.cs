/*
 * Exposes an int setting through getter and setter delegates for ParamInfo consumers. SetVal
 * accepts only boxed ints, so a boxed long or float is silently ignored. Accepted values are
 * clamped, e.g. -4 with a range of 0 to 5 stores 0.
 */
using System;
using UnityEngine;

// Int (Any Whole Number)
public class ParamInfo_Int : ParamInfo {
    public Func<int> GetValFunc;
    public Action<int> SetValFunc;
    public int minValue;
    public int maxValue;

    public ParamInfo_Int() {
        type = Type.Int;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is int) {
            int newIntValue = (int)newVal;
            if (newIntValue < minValue) newIntValue = minValue;
            if (newIntValue > maxValue) newIntValue = maxValue;
            SetValFunc(newIntValue);
        }
    }
}
