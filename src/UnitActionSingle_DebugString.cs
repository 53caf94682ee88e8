/*
 * Posts a string parameter to the debug message window when the block executes. Only the type and
 * that one parameter are saved and loaded.
 */
using UnityEngine;
using System;

public class UnitActionSingle_DebugString : UnitActionCodeBlockSingle {
    public VariableParam params_string;

    public UnitActionSingle_DebugString() {
        type = Type.DebugString;
        params_string = new VariableParam {
            variableType = VariableObject.Type.String,
        };
    }

    public UnitActionSingle_DebugString(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_string = VariableParam.Load(splitString[1]);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // The cast lets a null value pass through as null, while a non-string value throws
        // InvalidCastException.
        string thisString = (string)params_string.GetValue(GetVariableFunc);
        Window_DebugMessages.AddMessage(thisString);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_string.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
