/*
 * Editor descriptor for a value of the enum type held in enumType, with allowed values as ints and
 * a label function. SetVal forwards only values whose runtime type equals enumType exactly.
 */
using System;
using UnityEngine;

public class ParamInfo_Enum : ParamInfo {

    public System.Func<object> GetValFunc;
    public System.Action<object> SetValFunc;

    public System.Type enumType;
    public int[] validEnumTypes;
    public System.Func<int, string> GetEnumString;

    public ParamInfo_Enum() {
        type = Type.Enum;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal.GetType() == enumType) {
            SetValFunc(newVal);
        }
    }

}
