/*
 * Editor descriptor offering choices from optionList. Unlike most descriptors here, SetVal
 * forwards every value unchecked, so SetValFunc must cope with whatever type arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParamInfo_PickOption : ParamInfo {

    public System.Func<object> GetValFunc;
    public System.Action<object> SetValFunc;

    public List<Misc_PickOption.Option> optionList;

    public ParamInfo_PickOption() {
        type = Type.PickOption;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        SetValFunc(newVal);
    }

}
