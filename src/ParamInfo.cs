/*
 * Describes one editable parameter: a label, a kind tag from Type, and a getter/setter pair that
 * read and write the backing data when they are called, not a copy taken at creation. Subclasses
 * set their own Type in their constructors and replace the untyped delegates with typed ones,
 * filtering values in SetVal. The static factories build these descriptors from a VariableParam,
 * with closures over its variableName or defaultValue. Overloads taking a Localization.Key or no
 * label resolve a label and forward to the overload taking a string. The VarVal factories pair a
 * variable-name picker with a typed default-value editor, both bound to the same VariableParam.
 */
using System;
using UnityEngine;

public class ParamInfo {

    /// <summary>
    /// Kind tag that the subclasses set in their constructors, so a consumer can switch on it and
    /// downcast; a plain ParamInfo keeps the enum default, Int.
    /// </summary>
    public enum Type {
        Int,
        Float,
        String,
        Position,
        UnitAnimType,
        Enum,
        Condition,
        ConditionList,
        CodeBlock,
        VariableName,
        VariableParam,
        VariableObject,
        VarVal,
        UnitAnim,
        PickOption,
    }

    /// <summary>
    /// Display label; the factories fill it from a given string, the VariableParam's paramName, or
    /// a localized string resolved once at creation.
    /// </summary>
    public string name;
    public Type type;
    /// <summary>
    /// Untyped accessors used by the base GetVal/SetVal. Subclasses declare same-named typed fields
    /// that hide these, so an object initializer on a subclass sets the typed fields and leaves
    /// these null.
    /// </summary>
    public Func<object> GetValFunc;
    public Action<object> SetValFunc;
    public bool canChange = true;

    public ParamInfo() {}

    /// <summary>
    /// Invokes the delegate with no checks, so it throws if GetValFunc was never set.
    /// </summary>
    public virtual object GetVal() {
        return GetValFunc();
    }

    /// <summary>
    /// Passes any value straight through; typed subclasses override this to drop values of the
    /// wrong type instead.
    /// </summary>
    public virtual void SetVal(object newVal) {
        SetValFunc(newVal);
    }


    /*
     * Helper Functions for labels and initialization
     * */
    public static ParamInfo CreateVariableParamInfo_Position(Localization.Key localizationKey, VariableParam variableParam) {
        // The localized text is read once here and stored as a plain string, so name does not
        // follow a later language change.
        return CreateVariableParamInfo_Position(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateVariableParamInfo_Position(VariableParam variableParam) {
        return CreateVariableParamInfo_Position(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateVariableParamInfo_Position(string paramName, VariableParam variableParam) {
        // paramInfoVar picks which variable the parameter refers to, restricted to its own
        // variableType, and paramInfoVal edits the Vector3 in defaultValue; both share the same
        // label. The getter unboxes defaultValue, so it must hold a boxed Vector3 or GetVal
        // throws.
        return new ParamInfo_VarVal {
            paramInfoVar = new ParamInfo_VariableName {
                name = paramName,
                GetValFunc = () => { return variableParam.variableName; },
                SetValFunc = (string _s) => { variableParam.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { variableParam.variableType }
            },
            paramInfoVal = new ParamInfo_Position {
                name = paramName,
                GetValFunc = () => { return (Vector3)variableParam.defaultValue; },
                SetValFunc = (Vector3 vec) => { variableParam.defaultValue = vec; }
            }
        };
    }

    public static ParamInfo CreateVariableParamInfo_Int(Localization.Key localizationKey, VariableParam variableParam, int minValue, int maxValue) {
        return CreateVariableParamInfo_Int(Localization.GetString(localizationKey), variableParam, minValue, maxValue);
    }
    public static ParamInfo CreateVariableParamInfo_Int(VariableParam variableParam, int minValue, int maxValue) {
        return CreateVariableParamInfo_Int(variableParam.paramName, variableParam, minValue, maxValue);
    }
    public static ParamInfo CreateVariableParamInfo_Int(string paramName, VariableParam variableParam, int minValue, int maxValue) {
        // Same pairing with an int editor; minValue and maxValue are only stored on the value
        // editor and are not enforced by these closures. The getter unboxes, so defaultValue must
        // hold exactly a boxed int: a boxed 2.5f makes (int) throw InvalidCastException rather
        // than truncate to 2.
        return new ParamInfo_VarVal {
            paramInfoVar = new ParamInfo_VariableName {
                name = paramName,
                GetValFunc = () => { return variableParam.variableName; },
                SetValFunc = (string _s) => { variableParam.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { variableParam.variableType }
            },
            paramInfoVal = new ParamInfo_Int {
                name = paramName,
                minValue = minValue,
                maxValue = maxValue,
                GetValFunc = () => { return (int)variableParam.defaultValue; },
                SetValFunc = (int _i) => { variableParam.defaultValue = _i; }
            }
        };
    }

    public static ParamInfo CreateVariableParamInfo_Float(Localization.Key localizationKey, VariableParam variableParam, float minValue, float maxValue) {
        return CreateVariableParamInfo_Float(Localization.GetString(localizationKey), variableParam, minValue, maxValue);
    }
    public static ParamInfo CreateVariableParamInfo_Float(VariableParam variableParam, float minValue, float maxValue) {
        return CreateVariableParamInfo_Float(variableParam.paramName, variableParam, minValue, maxValue);
    }
    public static ParamInfo CreateVariableParamInfo_Float(string paramName, VariableParam variableParam, float minValue, float maxValue) {
        // Float version of the same pairing; a boxed int such as 3 in defaultValue would make the
        // (float) unbox throw rather than convert to 3f.
        return new ParamInfo_VarVal {
            paramInfoVar = new ParamInfo_VariableName {
                name = paramName,
                GetValFunc = () => { return variableParam.variableName; },
                SetValFunc = (string _s) => { variableParam.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { variableParam.variableType }
            },
            paramInfoVal = new ParamInfo_Float {
                name = paramName,
                minValue = minValue,
                maxValue = maxValue,
                GetValFunc = () => { return (float)variableParam.defaultValue; },
                SetValFunc = (float _f) => { variableParam.defaultValue = _f; }
            }
        };
    }

    public static ParamInfo CreateParamInfo_VariableName(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_VariableName(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_VariableName(string paramName, VariableParam variableParam) {
        // Check for specific types
        if (variableParam.variableType == VariableObject.Type.V_Object_SingleOrList) {
            // A parameter that takes a single object or a list lets the picker accept variables of
            // either V_Object or V_Object_List type; the VarVal factories above do not widen this
            // way and pass variableType as the only allowed type.
            return CreateParamInfo_VariableName(paramName, variableParam, new VariableObject.Type[] { VariableObject.Type.V_Object, VariableObject.Type.V_Object_List });
        }

        // Any other type yields a one-element array, so only variables of exactly that type
        // qualify.
        return CreateParamInfo_VariableName(paramName, variableParam, new VariableObject.Type[] { variableParam.variableType });
    }
    /// <summary>
    /// This overload uses the parameter's own name as the label and applies the same type rules.
    /// </summary>
    public static ParamInfo CreateParamInfo_VariableName(VariableParam variableParam) {
        return CreateParamInfo_VariableName(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_VariableName(Localization.Key localizationKey, VariableParam variableParam, VariableObject.Type[] validVariableTypeArr) {
        return CreateParamInfo_VariableName(Localization.GetString(localizationKey), variableParam, validVariableTypeArr);
    }
    public static ParamInfo CreateParamInfo_VariableName(VariableParam variableParam, VariableObject.Type[] validVariableTypeArr) {
        return CreateParamInfo_VariableName(variableParam.paramName, variableParam, validVariableTypeArr);
    }
    /// <summary>
    /// Every VariableName overload ends here; it binds only variableName and never touches
    /// defaultValue. The array is stored by reference, so later changes the caller makes to it are
    /// seen through validVariableTypeArr.
    /// </summary>
    public static ParamInfo CreateParamInfo_VariableName(string paramName, VariableParam variableParam, VariableObject.Type[] validVariableTypeArr) {
        return new ParamInfo_VariableName {
            name = paramName,
            GetValFunc = () => { return variableParam.variableName; },
            SetValFunc = (_s) => { variableParam.variableName = _s; },
            validVariableTypeArr = validVariableTypeArr
        };
    }

    public static ParamInfo CreateParamInfo_CodeBlock(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_CodeBlock(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_CodeBlock(VariableParam variableParam) {
        return CreateParamInfo_CodeBlock(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_CodeBlock(string paramName, VariableParam variableParam) {
        // The cast runs on each GetVal, not here, so a defaultValue of the wrong type only fails
        // when the value is first read.
        return new ParamInfo_CodeBlock {
            name = paramName,
            GetValFunc = () => { return (UnitActionCodeBlock)variableParam.defaultValue; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { variableParam.defaultValue = codeBlock; }
        };
    }

    public static ParamInfo CreateParamInfo_Condition(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_Condition(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_Condition(VariableParam variableParam) {
        return CreateParamInfo_Condition(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_Condition(string paramName, VariableParam variableParam) {
        // Condition, condition-list, UnitAnim and UnitAnimType factories follow the CodeBlock
        // pattern: they bind only defaultValue, cast on read and store on write.
        return new ParamInfo_Condition {
            name = paramName,
            GetValFunc = () => { return (UnitActionCondition)variableParam.defaultValue; },
            SetValFunc = (UnitActionCondition condition) => { variableParam.defaultValue = condition; }
        };
    }

    public static ParamInfo CreateParamInfo_ConditionList(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_ConditionList(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_ConditionList(VariableParam variableParam) {
        return CreateParamInfo_ConditionList(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_ConditionList(string paramName, VariableParam variableParam) {
        // The list object itself is returned and stored, so changes made to the list returned by
        // GetVal alter the contents held in defaultValue directly.
        return new ParamInfo_ConditionList {
            name = paramName,
            GetValFunc = () => { return (System.Collections.Generic.List<UnitActionCondition>)variableParam.defaultValue; },
            SetValFunc = (System.Collections.Generic.List<UnitActionCondition> condition) => { variableParam.defaultValue = condition; }
        };
    }

    public static ParamInfo CreateParamInfo_UnitAnim(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_UnitAnim(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_UnitAnim(VariableParam variableParam) {
        return CreateParamInfo_UnitAnim(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_UnitAnim(string paramName, VariableParam variableParam) {
        return new ParamInfo_UnitAnim {
            name = paramName,
            GetValFunc = () => { return (V_AnimationSystem.UnitAnim)variableParam.defaultValue; },
            SetValFunc = (V_AnimationSystem.UnitAnim unitAnim) => { variableParam.defaultValue = unitAnim; }
        };
    }

    public static ParamInfo CreateParamInfo_UnitAnimType(Localization.Key localizationKey, VariableParam variableParam) {
        return CreateParamInfo_UnitAnimType(Localization.GetString(localizationKey), variableParam);
    }
    public static ParamInfo CreateParamInfo_UnitAnimType(VariableParam variableParam) {
        return CreateParamInfo_UnitAnimType(variableParam.paramName, variableParam);
    }
    public static ParamInfo CreateParamInfo_UnitAnimType(string paramName, VariableParam variableParam) {
        // UnitAnimType is cast from defaultValue on each read the same way; a mismatched stored
        // type throws on GetVal, not at creation.
        return new ParamInfo_UnitAnimType {
            name = paramName,
            GetValFunc = () => { return (V_AnimationSystem.UnitAnimType)variableParam.defaultValue; },
            SetValFunc = (V_AnimationSystem.UnitAnimType unitAnimType) => { variableParam.defaultValue = unitAnimType; }
        };
    }

    public static ParamInfo CreateParamInfo_Enum<T>(Localization.Key localizationKey, VariableParam variableParam, T[] validEnumTypes, Func<T, string> GetEnumString) {
        return CreateParamInfo_Enum<T>(Localization.GetString(localizationKey), variableParam, validEnumTypes, GetEnumString);
    }
    public static ParamInfo CreateParamInfo_Enum<T>(VariableParam variableParam, T[] validEnumTypes, Func<T, string> GetEnumString) {
        return CreateParamInfo_Enum<T>(variableParam.paramName, variableParam, validEnumTypes, GetEnumString);
    }
    public static ParamInfo CreateParamInfo_Enum<T>(string paramName, VariableParam variableParam, T[] validEnumTypes, Func<T, string> GetEnumString) {
        Debug.Log("#################################### ERROR NOT IMPLEMENTED!!!!!!!");
        return null;
    }

}
