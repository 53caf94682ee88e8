/*
 * Runs delegates supplied by the caller as one step of a code block. Only the type is saved, so
 * the delegates have to be assigned again after loading.
 */
using System;

public class UnitActionSingle_DebugAction : UnitActionCodeBlockSingle {
    public Action DebugActionBasic;
    public Action<V_Object, Func<string, VariableObject>> DebugActionParams;

    public UnitActionSingle_DebugAction() {
        type = Type.DebugAction;
    }

    public UnitActionSingle_DebugAction(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // The basic delegate runs first and the parameterized one second; an unassigned delegate
        // is skipped.
        if (DebugActionBasic != null) DebugActionBasic();
        if (DebugActionParams != null) DebugActionParams(unitObject, GetVariableFunc);
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
