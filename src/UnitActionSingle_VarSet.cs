/*
 * Overwrites a named Int or Float variable with a value that is either a literal or read from
 * another variable. It uses the same param scheme as the variable-change action, minus the change
 * type. The target name is in params_variable.defaultValue, the chosen type is an int in
 * params_variableType, and params_value holds the new value. Editor type changes go through
 * SetValueType, RefreshLinks clears a target that is gone or now has the wrong type, and Execute
 * looks the target up and calls SetVal. Save and the string constructor share a four-slot layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_VarSet : UnitActionCodeBlockSingle {
    public VariableParam params_variable;
    public VariableParam params_variableType;
    public VariableParam params_value;
    
    public UnitActionSingle_VarSet() {
        type = Type.VarSet;

        params_variable = new VariableParam() { paramName = "Variable", variableType = VariableObject.Type.String };
        params_variableType = new VariableParam() { paramName = "Variable Type", variableType = VariableObject.Type.Int, defaultValue = 0 };
        // The value default depends on the type default set on the previous line, so these two
        // lines must stay in this order.
        params_value = new VariableParam() { paramName = "Value", variableType = VariableObject.Type.Int, defaultValue = VariableObject.GetDefaultValue((VariableObject.Type)(int)params_variableType.defaultValue) };
    }
    public UnitActionSingle_VarSet(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        // The slots are type, variable, variable type, value, matching the array built in Save.
        type = (Type)int.Parse(saveArr[0]);
        params_variable = VariableParam.Load(saveArr[1]);
        params_variableType = VariableParam.Load(saveArr[2]);
        params_value = VariableParam.Load(saveArr[3]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        // The target is checked against params_value.variableType, which SetValueType keeps equal
        // to the chosen type. A name that is missing, or present with a different type, is
        // cleared; a matching one is kept.
        if (params_variable.defaultValue != null) {
            bool variableStillValid = false;
            foreach (var v in variableList) {
                if (v.name == (string)params_variable.defaultValue) {
                    if (v.type != params_value.variableType) {
                        // Variable not of right type or variable cannot be found anymore (deleted)
                        params_variable.defaultValue = null;
                    }
                    // This flag is set even after a type mismatch has cleared the name, so the
                    // check below handles only a name that was not found.
                    variableStillValid = true;
                    break;
                }
            }
            if (!variableStillValid) {
                params_variable.defaultValue = null;
            }
        }
        
        // Only the value param is forwarded, because the target's name lives in defaultValue and
        // was checked by hand above.
        params_value.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The picker is limited to Int and Float, and its setter resets the dependent params
        // through SetValueType.
        paramInfoList.Add(new ParamInfo_Enum() {
            name = Localization.GetString(Localization.Key.VariableType), GetValFunc = () => { return (VariableObject.Type)(int)params_variableType.defaultValue; }, SetValFunc = (object varObjType) => { SetValueType((VariableObject.Type)(int)varObjType); },
            enumType = typeof(VariableObject.Type), validEnumTypes = new int[] { (int)VariableObject.Type.Int, (int)VariableObject.Type.Float }, GetEnumString = VariableObject.GetTypeString,
        });
        // The filter is fixed when the list is built, so it reflects a new type only after
        // GetParamInfoList runs again.
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.Variable), GetValFunc = () => { return (string)params_variable.defaultValue; }, SetValFunc = (string _s) => { params_variable.defaultValue = _s; },
            validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue, }
        });

        // Int and any unlisted type use an integer editor; Float uses a float editor. Both are
        // limited to −99999 to 99999.
        switch ((VariableObject.Type)((int)params_variableType.defaultValue)) {
            case VariableObject.Type.Int:
            default:
                paramInfoList.Add(new ParamInfo_VarVal() {
                    paramInfoVar = new ParamInfo_VariableName() {
                        name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return params_value.variableName; }, SetValFunc = (string _s) => { params_value.variableName = _s; },
                        validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue }
                    },
                    paramInfoVal = new ParamInfo_Int() { name = Localization.GetString(Localization.Key.Value), minValue = -99999, maxValue = 99999, GetValFunc = () => { return (int)params_value.defaultValue; }, SetValFunc = (int _i) => { params_value.defaultValue = _i; } }
                });
                break;
            case VariableObject.Type.Float:
                paramInfoList.Add(new ParamInfo_VarVal() {
                    paramInfoVar = new ParamInfo_VariableName() {
                        name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return params_value.variableName; }, SetValFunc = (string _s) => { params_value.variableName = _s; },
                        validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue }
                    },
                    paramInfoVal = new ParamInfo_Float() { name = Localization.GetString(Localization.Key.Value), minValue = -99999f, maxValue = 99999f, GetValFunc = () => { return (float)params_value.defaultValue; }, SetValFunc = (float _f) => { params_value.defaultValue = _f; } }
                });
                break;
        }

        return paramInfoList;
    }

    /// <summary>
    /// The target and the value's variable link are cleared because they may not fit the new type;
    /// the literal value resets to that type's default.
    /// </summary>
    public void SetValueType(VariableObject.Type variableType) {
        params_variable.defaultValue = null;
        params_variableType.defaultValue = (int)variableType;
        params_value.variableType = variableType;
        params_value.variableName = null;
        params_value.defaultValue = VariableObject.GetDefaultValue(params_value.variableType);
    }
    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        string variableName = (string)params_variable.GetValue(GetVariableFunc);
        // Nothing is written if the lookup returns null, for example after RefreshLinks has
        // cleared the chosen name.
        VariableObject variableObject = GetVariableFunc(variableName);
        if (variableObject != null) {
            // GetValue supplies either the literal default or the linked variable's current value,
            // whichever the param is set to use.
            variableObject.SetVal(params_value.GetValue(GetVariableFunc));
        }
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_variable.Save(),
            params_variableType.Save(),
            params_value.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
