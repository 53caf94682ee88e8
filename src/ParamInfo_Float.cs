/*
 * Exposes a float setting through getter and setter delegates for code that works with ParamInfo.
 * SetVal ignores values that are not boxed floats and clamps the rest to [minValue, maxValue]
 * before calling SetValFunc, e.g. 12.5 with a range of 0 to 10 stores 10.
 */
using System;
using UnityEngine;

// Float (Any Whole or Fraction Number)
public class ParamInfo_Float : ParamInfo {
    public Func<float> GetValFunc;
    public Action<float> SetValFunc;
    public float minValue;
    public float maxValue;

    public ParamInfo_Float() {
        type = Type.Float;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal is float) {
            float newFloatValue = (float)newVal;
            if (newFloatValue < minValue) newFloatValue = minValue;
            if (newFloatValue > maxValue) newFloatValue = maxValue;
            SetValFunc(newFloatValue);
        }
    }
}
