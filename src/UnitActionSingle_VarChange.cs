/*
 * Applies add, subtract, multiply or divide to a named Int or Float variable, using either a
 * literal operand or another variable. The target variable's name lives in
 * params_variable.defaultValue, and the chosen VariableObject.Type is an int in
 * params_variableType. The change type is an int in params_changeType, and params_value holds the
 * operand, whose type follows the chosen type. Choosing a type in the editor goes through
 * SetValueType, which resets the dependent params. RefreshLinks clears the chosen variable once it
 * no longer exists or no longer matches that type. Execute maps the change type to a numeric code
 * and passes it with the operand to VariableObject.Change.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitActionSingle_VarChange : UnitActionCodeBlockSingle {
    public VariableParam params_variable;
    public VariableParam params_variableType;
    public VariableParam params_changeType;
    public VariableParam params_value;
    
    public UnitActionSingle_VarChange() {
        type = Type.VarChange;

        params_variable = new VariableParam() { paramName = "Variable", variableType = VariableObject.Type.String };
        // The value param is built next and reads this default back, so this field must be set up
        // first.
        params_variableType = new VariableParam() { paramName = "Variable Type", variableType = VariableObject.Type.Int, defaultValue = 0 };
        params_changeType = new VariableParam() { paramName = "Change Type", variableType = VariableObject.Type.Int, defaultValue = 0 };
        // The operand's default comes from GetDefaultValue for the type stored above, while its
        // own variableType stays Int until SetValueType is called.
        params_value = new VariableParam() { paramName = "Value", variableType = VariableObject.Type.Int, defaultValue = VariableObject.GetDefaultValue((VariableObject.Type)(int)params_variableType.defaultValue) };
    }
    public UnitActionSingle_VarChange(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        // The slots are type, variable, variable type, value, change type. Change type comes last
        // even though it is declared before value, and Save uses the same order.
        type = (Type)int.Parse(saveArr[0]);
        params_variable = VariableParam.Load(saveArr[1]);
        params_variableType = VariableParam.Load(saveArr[2]);
        params_value = VariableParam.Load(saveArr[3]);
        params_changeType = VariableParam.Load(saveArr[4]);
    }

    public static string GetChangeTypeString(int changeTypeInt) {
        return GetChangeTypeString((ChangeType)changeTypeInt);
    }
    /// <summary>
    /// All five ChangeType members have cases. The default branch is reached only by out-of-range
    /// ints and returns the number as text; for example, (ChangeType)7 gives "7".
    /// </summary>
    public static string GetChangeTypeString(ChangeType changeType) {
        switch (changeType) {
            default: return ""+changeType;
            case ChangeType.Number_Add: return Localization.GetString(Localization.Key.Add);
            case ChangeType.Number_Subtract: return Localization.GetString(Localization.Key.Subtract);
            case ChangeType.Number_Multiply: return Localization.GetString(Localization.Key.Multiply);
            case ChangeType.Number_Divide: return Localization.GetString(Localization.Key.Divide);
            case ChangeType.String_Concat: return Localization.GetString(Localization.Key.StringAdd);
        }
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        // The chosen variable is kept only if a variable with that name exists and its type equals
        // params_value.variableType. If the name exists with another type, or is missing, the
        // choice is cleared. Example: "hp" chosen as Int but now Float gives null.
        if (params_variable.defaultValue != null) {
            bool variableStillValid = false;
            foreach (var v in variableList) {
                if (v.name == (string)params_variable.defaultValue) {
                    if (v.type != params_value.variableType) {
                        // Variable not of right type or variable cannot be found anymore (deleted)
                        params_variable.defaultValue = null;
                    }
                    // This flag is set even when the type check has just cleared the name, so the
                    // check below only handles a name that was not found at all.
                    variableStillValid = true;
                    break;
                }
            }
            if (!variableStillValid) {
                params_variable.defaultValue = null;
            }
        }

        // Only the operand is forwarded. The target variable is checked by hand above because its
        // name is held in defaultValue, not in variableName.
        params_value.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The type picker is limited to Int and Float. Its setter goes through SetValueType
        // instead of writing defaultValue, so the variable, operand and change type are reset
        // together.
        paramInfoList.Add(new ParamInfo_Enum() {
            name = Localization.GetString(Localization.Key.VariableType), GetValFunc = () => { return (VariableObject.Type)(int)params_variableType.defaultValue; }, SetValFunc = (object varObjType) => { SetValueType((VariableObject.Type)(int)varObjType); },
            enumType = typeof(VariableObject.Type), validEnumTypes = new int[] { (int)VariableObject.Type.Int, (int)VariableObject.Type.Float }, GetEnumString = VariableObject.GetTypeString,
        });
        // The type filter array is built when this list is built, so after a type change the
        // picker filters by the new type only once GetParamInfoList is called again.
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.Variable), GetValFunc = () => { return (string)params_variable.defaultValue; }, SetValFunc = (string _s) => { params_variable.defaultValue = _s; },
            validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue, }
        });

        // Int, and any value without its own case, gets an integer operand editor from −99999 to
        // 99999; Float gets a float editor with the same limits. Both offer only the four
        // arithmetic change types, never String_Concat.
        switch ((VariableObject.Type)((int)params_variableType.defaultValue)) {
            case VariableObject.Type.Int:
            default:
                paramInfoList.Add(new ParamInfo_Enum() {
                    name = Localization.GetString(Localization.Key.ChangeType), GetValFunc = () => { return (ChangeType)(int)params_changeType.defaultValue; }, SetValFunc = (object obj) => { params_changeType.defaultValue = (int)obj; },
                    enumType = typeof(ChangeType), validEnumTypes = new int[] { (int)ChangeType.Number_Add, (int)ChangeType.Number_Subtract, (int)ChangeType.Number_Multiply, (int)ChangeType.Number_Divide }, GetEnumString = GetChangeTypeString
                });
                paramInfoList.Add(new ParamInfo_VarVal() {
                    paramInfoVar = new ParamInfo_VariableName() {
                        name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return params_value.variableName; }, SetValFunc = (string _s) => { params_value.variableName = _s; },
                        validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue }
                    },
                    paramInfoVal = new ParamInfo_Int() { name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return (int)params_value.defaultValue; }, SetValFunc = (int _i) => { params_value.defaultValue = _i; }, minValue=-99999, maxValue=99999 }
                });
                break;
            case VariableObject.Type.Float:
                paramInfoList.Add(new ParamInfo_Enum() {
                    name = Localization.GetString(Localization.Key.ChangeType), GetValFunc = () => { return (ChangeType)(int)params_changeType.defaultValue; }, SetValFunc = (object obj) => { params_changeType.defaultValue = (int)obj; },
                    enumType = typeof(ChangeType), validEnumTypes = new int[] { (int)ChangeType.Number_Add, (int)ChangeType.Number_Subtract, (int)ChangeType.Number_Multiply, (int)ChangeType.Number_Divide }, GetEnumString = GetChangeTypeString
                });
                paramInfoList.Add(new ParamInfo_VarVal() {
                    paramInfoVar = new ParamInfo_VariableName() {
                        name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return params_value.variableName; }, SetValFunc = (string _s) => { params_value.variableName = _s; },
                        validVariableTypeArr = new VariableObject.Type[] { (VariableObject.Type)(int)params_variableType.defaultValue }
                    },
                    paramInfoVal = new ParamInfo_Float() { name = Localization.GetString(Localization.Key.Value), GetValFunc = () => { return (float)params_value.defaultValue; }, SetValFunc = (float _f) => { params_value.defaultValue = _f; }, minValue = -99999f, maxValue = 99999f }
                });
                break;
        }

        return paramInfoList;
    }

    /// <summary>
    /// The variable choice and the operand's variable link are cleared because they may not match
    /// the new type, and the operand gets that type's default value. The change type is reset to
    /// String_Concat for String and to Number_Add for any other type.
    /// </summary>
    public void SetValueType(VariableObject.Type variableType) {
        params_variable.defaultValue = null;
        params_variableType.defaultValue = (int)variableType;
        params_value.variableType = variableType;
        params_value.variableName = null;
        params_value.defaultValue = VariableObject.GetDefaultValue(params_value.variableType);
        if (variableType == VariableObject.Type.String) {
            params_changeType.defaultValue = (int)ChangeType.String_Concat;
        } else {
            params_changeType.defaultValue = (int)ChangeType.Number_Add;
        }
    }
    public override void Execute(V_Object unitObject, System.Func<string, VariableObject> GetVariableFunc) {
        // The target variable's name is itself read through the param, and that name is then
        // looked up; if the lookup returns null, nothing is changed.
        string variableName = (string)params_variable.GetValue(GetVariableFunc);
        VariableObject variableObject = GetVariableFunc(variableName);
        if (variableObject != null) {
            object value = params_value.GetValue(GetVariableFunc);
            // Codes are Add 0, Subtract 1, Multiply 2, Divide 3. String_Concat shares code 0 with
            // Add, and any unlisted value leaves 0.
            int changeType = 0;
            switch ((ChangeType)params_changeType.GetValue(GetVariableFunc)) {
                case ChangeType.Number_Add: changeType = 0; break;
                case ChangeType.Number_Subtract: changeType = 1; break;
                case ChangeType.Number_Multiply: changeType = 2; break;
                case ChangeType.Number_Divide: changeType = 3; break;
                case ChangeType.String_Concat: changeType = 0; break;
            }
            variableObject.Change(changeType, value);
        }
    }
    public override string Save() {
        string[] saveArr = {
            ""+(int)type,
            params_variable.Save(),
            params_variableType.Save(),
            params_value.Save(),
            params_changeType.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }

    /// <summary>
    /// The member order fixes the saved ints, from Number_Add = 0 to String_Concat = 4. Reordering
    /// the members would change what existing saves mean.
    /// </summary>
    public enum ChangeType {
        Number_Add, Number_Subtract, Number_Multiply, Number_Divide,
        String_Concat,
    }
}
