/*
 * Editor descriptor holding a VariableObject reference. Its typed delegates hide the base ones,
 * and SetVal forwards only VariableObject instances, dropping null and other values.
 */
using System;
using UnityEngine;

public class ParamInfo_VariableObject : ParamInfo
{

    public Func<VariableObject> GetValFunc;
    public Action<VariableObject> SetValFunc;

    public ParamInfo_VariableObject()
    {
        type = Type.VariableObject;
    }

    public override object GetVal()
    {
        return GetValFunc();
    }

    public override void SetVal(object newVal)
    {
        if (newVal is VariableObject)
        {
            SetValFunc((VariableObject)newVal);
        }
    }
}
