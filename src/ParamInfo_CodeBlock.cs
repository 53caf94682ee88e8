/*
 * Editor descriptor for a UnitActionCodeBlock value. Its typed delegates hide the base ones;
 * SetVal forwards null once, forwards code blocks, and ignores anything else.
 */
using System;
using UnityEngine;

public class ParamInfo_CodeBlock : ParamInfo {

    public System.Func<UnitActionCodeBlock> GetValFunc;
    public System.Action<UnitActionCodeBlock> SetValFunc;

    public ParamInfo_CodeBlock() {
        type = Type.CodeBlock;
    }

    public override object GetVal() {
        return GetValFunc();
    }

    public override void SetVal(object newVal) {
        if (newVal == null) {
            SetValFunc(null);
        }

        if (newVal is UnitActionCodeBlock) {
            SetValFunc((UnitActionCodeBlock)newVal);
        }
    }

}
