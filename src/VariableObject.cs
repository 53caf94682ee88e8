/*
 * Holds a named value boxed as object and tagged with a Type member, which every accessor checks
 * before casting. An object is built from a name and type (taking that type's default), from an
 * explicit value, or from a save string. The typed Get and Set overloads return false when the
 * type does not match. Change, Increment, _Random and Tween modify numeric values, and Tween
 * drives a per-frame updater that writes through Set. SaveValue and LoadValue turn a value into
 * text and back for each type, and Save and the string constructor wrap that with the name and
 * type ordinal.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using System;

public class VariableObject {

    /// <summary>
    /// Characters accepted in a variable name by the editor row below; a String value additionally
    /// allows a space.
    /// </summary>
    public const string VALID_NAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_";

    public string name;
    public Type type;
    public object val;

    /// <summary>
    /// Updater of the running Tween, kept so a later Tween call on this object destroys it first
    /// and the tweens do not both write val.
    /// </summary>
    private FunctionUpdater currentTween;

    public enum CompareType {
        Number_LessThan,
        Number_LessOrEqualThan,
        Number_GreaterThan,
        Number_GreaterOrEqualThan,
        Number_Equals,
        String_Equals,
    }

    /// <summary>
    /// Saved as its int ordinal by Save and read back by the string constructor, so inserting or
    /// reordering members changes what existing save strings load as.
    /// </summary>
    public enum Type {
        Int,
        String,
        Float,
        Color,
        Position,
        Int_List,
        V_Object,
        V_Object_List,
        CodeBlock,
        Condition,
        Condition_List,
        Bool,
        Value,
        UnitAnim,
        UnitAnimType,
        V_Object_SingleOrList,
    }

    /// <summary>
    /// Starts from the type's default: Int gives 0, Color gives the string FFFFFF, and list and
    /// reference kinds give null.
    /// </summary>
    public VariableObject(string name, Type type) {
        this.name = name;
        this.type = type;
        val = GetDefaultValue();
    }

    public VariableObject(string name, Type type, object val) {
        this.name = name;
        this.type = type;
        this.val = val;
    }

    /// <summary>
    /// Reads the three fields written by Save, in order: name, type ordinal and value text, which
    /// LoadValue turns back into an object for that type.
    /// </summary>
    public VariableObject(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "VARIABLEOBJECT");
        this.name = saveArr[0];
        this.type = (Type) int.Parse(saveArr[1]);
        this.val = LoadValue(type, saveArr[2]);
    }

    public static string GetTypeString(int typeInt) {
        return GetTypeString((Type)typeInt);
    }

    /// <summary>
    /// Types not listed fall back to the enum member name, e.g. Type.Position gives Position.
    /// </summary>
    public static string GetTypeString(Type type) {
        switch (type) {
            default: return "" + type;
            case Type.Int: return "Int";
            case Type.Int_List: return "Int List";
            case Type.V_Object: return "Object";
            case Type.V_Object_List: return "Object List";
            case Type.Condition_List: return "Condition List";
        }
    }

    public string GetTypeString() {
        return GetTypeString(type);
    }

    /// <summary>
    /// Builds editor rows whose getter and setter lambdas capture this object, so edits write
    /// straight into name, type and val. Name and Type are marked unchangeable. A Value row is
    /// added only for Int, Float and String, with numbers limited to -9999..9999.
    /// </summary>
    public List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        paramInfoList.Add(new ParamInfo_String {
            name = "Name",
            canChange = false,
            GetValFunc = () => { return name; },
            SetValFunc = (_s) => { name = _s; },
            maxChars = 30,
            validDictionary = VALID_NAME_DIC,
        });
        paramInfoList.Add(new ParamInfo_Enum {
            name = "Type",
            canChange = false,
            enumType = typeof(Type),
            GetValFunc = () => { return type; },
            SetValFunc = (_object) => { type = (Type)_object; },
        });

        switch (type) {
            case Type.Int:
                paramInfoList.Add(new ParamInfo_Int {
                    name = "Value",
                    minValue = -9999,
                    maxValue = 9999,
                    GetValFunc = () => { return (int)val; },
                    SetValFunc = (int _i) => { val = _i; },
                });
                break;
            case Type.Float:
                paramInfoList.Add(new ParamInfo_Float {
                    name = "Value",
                    minValue = -9999,
                    maxValue = 9999,
                    GetValFunc = () => { return (float)val; },
                    SetValFunc = (float _f) => { val = _f; },
                });
                break;
            case Type.String:
                paramInfoList.Add(new ParamInfo_String {
                    name = "Value",
                    GetValFunc = () => { return (string)val; },
                    SetValFunc = (_s) => { val = _s; },
                    maxChars = 30,
                    validDictionary = VALID_NAME_DIC + " ",
                });
                break;
        }

        return paramInfoList;
    }

    /// <summary>
    /// Shallow copy: val is passed by reference, so a cloned Int_List or Condition_List shares the
    /// same list instance as the source.
    /// </summary>
    public VariableObject Clone() {
        return new VariableObject(name, type, val);
    }

    public void SetVal(object val) {
        this.val = val;
    }
    public object GetVal() {
        return val;
    }
    
    /// <summary>
    /// Returns false for a non Int_List type, a null list or an index not below Count, leaving ret
    /// untouched.
    /// </summary>
    public bool Get(ref int ret, int index) {
        if (type == Type.Int_List) {
            List<int> intList = (List<int>) val;
            if (intList != null && intList.Count > index) {
                ret = intList[index];
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// ret receives the stored list itself, not a copy.
    /// </summary>
    public bool Get(ref List<int> ret) {
        if (type == Type.Int_List) {
            ret = (List<int>)val;
            if (ret == null) return false;
            return true;
        }
        return false;
    }
    public bool Get(ref Vector3 ret) {
        if (type == Type.Position) {
            ret = (Vector3)val;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Color values are kept as hex strings (see GetDefaultValue and Change), so they are read
    /// through this string overload too.
    /// </summary>
    public bool Get(ref string ret) {
        if (type == Type.String || type == Type.Color) {
            ret = (string)val;
            return true;
        }
        return false;
    }
    public bool Get(ref float ret) {
        if (type == Type.Float) {
            ret = (float)val;
            return true;
        }
        return false;
    }
    public bool Get(ref int ret) {
        if (type == Type.Int) {
            ret = (int)val;
            return true;
        }
        return false;
    }
    public bool Get(ref V_Object ret) {
        if (type == Type.V_Object) {
            ret = (V_Object)val;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Eases a Float value from start to end over duration seconds, and tweenType 0 only stops the
    /// running tween. The value is set to start at once, then recomputed each frame from the
    /// elapsed time t. Once t reaches duration it is written as end exactly.
    /// </summary>
    public void Tween(int tweenType, float start, float end, float duration) {
        if (currentTween != null) {
            FunctionUpdater.DestroyUpdater(currentTween);
        }
        float t = 0;
        float b = start;
        float c = end - start;
        float d = duration;

        if (tweenType != 0) {
            float posX = start;
            // Set picks the argument matching this object's type, so the float travels in the
            // valFloat slot.
            Set(0, new Vector3(), "", posX);
            currentTween = FunctionUpdater.Create(() => {
                t += Time.deltaTime;
                float newPosX = Tween(tweenType, t, b, c, d);
                Set(0, new Vector3(), "", newPosX);
                if (t >= duration) {
                    // Tween finished
                    newPosX = end;
                    Set(0, new Vector3(), "", newPosX);
                    return true;
                }
                return false;
            }, "Variable Tween");
        }
    }
    /// <summary>
    /// In the Int variant the easing runs in float and each frame's result is rounded. With b 0 and
    /// c 10, linear easing at half time gives 5. The last step writes end itself, so rounding never
    /// leaves the final value off target.
    /// </summary>
    public void Tween(int tweenType, int start, int end, float duration) {
        if (currentTween != null) {
            FunctionUpdater.DestroyUpdater(currentTween);
        }
        float t = 0;
        float b = start;
        float c = end - start;
        float d = duration;

        if (tweenType != 0) {
            Set(start, new Vector3(), "");
            currentTween = FunctionUpdater.Create(() => {
                t += Time.deltaTime;
                float newPosX = Tween(tweenType, t, b, c, d);
                Set(Mathf.RoundToInt(newPosX), new Vector3(), "");
                if (t >= duration) {
                    // Tween finished
                    Set(end, new Vector3(), "");
                    return true;
                }
                return false;
            }, "Variable Tween");
        }
    }

    /// <summary>
    /// The Position variant eases x and z separately through the same curve, reusing one scratch
    /// vector captured by the lambda.
    /// </summary>
    public void Tween(int tweenType, Vector3 start, Vector3 end, float duration) {
        if (currentTween != null) {
            FunctionUpdater.DestroyUpdater(currentTween);
        }
        float t = 0;
        Vector3 b = start;
        Vector3 c = end - start;
        float d = duration;

        if (tweenType != 0) {
            Vector3 posX = start;
            Set(0, posX, "");
            Vector3 tmpVector = new Vector3(0,0,0);
            currentTween = FunctionUpdater.Create(() => {
                t += Time.deltaTime;
                tmpVector.x = Tween(tweenType, t, b.x, c.x, d);
                tmpVector.z = Tween(tweenType, t, b.z, c.z, d);
                Vector3 newPosX = tmpVector;
                Set(0, newPosX, "");
                if (t >= duration) {
                    // Tween finished
                    newPosX = end;
                    Set(0, newPosX, "");
                    return true;
                }
                return false;
            }, "Variable Tween");
        }
    }

    /// <summary>
    /// Quadratic easing in t, b, c, d form: t is elapsed time, b the start, c the total change and
    /// d the duration. With b 0, c 10, d 2 and t 1: type 1 (linear) gives 5, type 2 (ease-in) gives
    /// 2.5, type 3 (ease-out) gives 7.5 and type 4 (ease-in-out) gives 5. Type 0 and unknown types
    /// return 0.
    /// </summary>
    public float Tween(int tweenType, float t, float b, float c, float d) {
        switch (tweenType) {
            default:
            case 0: return 0;
            case 1: return (c * t / d + b);
            case 2: {
                return c*(t/=d)*t + b;
            }
            case 3: {
		        return -c *(t/=d)*(t-2) + b;
            }
            case 4: {
		        // Type 4 splits at half duration. t is rescaled to 0..2, and the first half eases
		        // in up to c/2. For the second half t is shifted down by one and eases out to c.
		        if ((t/=d/2) < 1)
			        return c/2*t*t + b;
		        return -c/2 * ((--t)*(t-2) - 1) + b;
            }
        }
    }

    public bool Set(V_Object vObject) {
        if (type == Type.V_Object) {
            val = vObject;
            return true;
        }
        return false;
    }

    public bool Set(bool _b) {
        if (type == Type.Bool) {
            val = _b;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the argument matching the current type is stored and the rest are ignored. Bool and
    /// V_Object have their own overloads, and every other type returns false with val unchanged.
    /// </summary>
    public bool Set(int valInt = 0, Vector3 valVector3 = new Vector3(), string valString = "", float valFloat = 0f, string valColor = "FFFFFF", List<int> valIntList = null) {
        if (type == Type.Position) {
            val = valVector3;
            return true;
        }
        if (type == Type.Int) {
            val = valInt;
            return true;
        }
        if (type == Type.Float) {
            val = valFloat;
            return true;
        }
        if (type == Type.String) {
            val = valString;
            return true;
        }
        if (type == Type.Color) {
            val = valColor;
            return true;
        }
        if (type == Type.Int_List) {
            val = valIntList;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums amount through Change operation 0. Only an Int value actually moves, since the other
    /// arguments passed are zeros or empty.
    /// </summary>
    public void Increment(int amount) {
        int valInt = amount;
        Change(0, valInt, new Vector3(), "");
    }

    public CompareType[] GetValidCompareTypeArr() {
        return GetValidCompareTypeArr(type);
    }

    /// <summary>
    /// Numeric equality and string equality both map to ==.
    /// </summary>
    public static string GetCompareTypeString(CompareType compareType) {
        switch (compareType) {
            default: return "" + compareType;
            case CompareType.Number_Equals: return "==";
            case CompareType.Number_GreaterOrEqualThan: return ">=";
            case CompareType.Number_GreaterThan: return ">";
            case CompareType.Number_LessOrEqualThan: return "<=";
            case CompareType.Number_LessThan: return "<";
            case CompareType.String_Equals: return "==";
        }
    }

    /// <summary>
    /// Only Int offers comparisons. Every other type gets an empty array, so String_Equals is never
    /// listed.
    /// </summary>
    public static CompareType[] GetValidCompareTypeArr(Type type) {
        switch (type) {
            case Type.Int: return new CompareType[] { CompareType.Number_LessThan, CompareType.Number_LessOrEqualThan, CompareType.Number_GreaterThan, CompareType.Number_GreaterOrEqualThan, CompareType.Number_Equals};
        }
        return new CompareType[] {};
    }

    /// <summary>
    /// Only an Int variable compared with a boxed int can return true. Any other variable type,
    /// value kind or String_Equals yields false.
    /// </summary>
    public bool Compare(CompareType compareType, object value) {
        switch (type) {
            case Type.Int:
                if (!(value is int)) return false;
                int currValue = (int)val;
                int testValue = (int)value;
                switch (compareType) {
                    case CompareType.Number_LessThan: return currValue < testValue;
                    case CompareType.Number_LessOrEqualThan: return currValue <= testValue;
                    case CompareType.Number_GreaterThan: return currValue > testValue;
                    case CompareType.Number_GreaterOrEqualThan: return currValue >= testValue;
                    case CompareType.Number_Equals: return currValue == testValue;
                }
                break;
        }
        return false;
    }

    public static bool Compare(CompareType compareType, int currValue, int testValue) {
        switch (compareType) {
            default: return false;
            case CompareType.Number_LessThan: return currValue < testValue;
            case CompareType.Number_LessOrEqualThan: return currValue <= testValue;
            case CompareType.Number_GreaterThan: return currValue > testValue;
            case CompareType.Number_GreaterOrEqualThan: return currValue >= testValue;
            case CompareType.Number_Equals: return currValue == testValue;
        }
    }

    /// <summary>
    /// Dispatches a boxed value to the typed overload. A value whose runtime type differs from the
    /// variable's, such as a float for an Int, is ignored.
    /// </summary>
    public void Change(int operation, object value) {
        switch (type) {
            case Type.Int:
                if (value is int) {
                    Change(operation, (int)value, new Vector3(), "");
                }
                break;
            case Type.Float:
                if (value is float) {
                    Change(operation, 0, new Vector3(), "", (float)value);
                }
                break;
            case Type.Position:
                if (value is Vector3) {
                    Change(operation, 0, (Vector3)value, "");
                }
                break;
            case Type.String:
                if (value is string) {
                    Change(operation, 0, new Vector3(), (string)value);
                }
                break;
        }
    }

    /// <summary>
    /// Operation codes are 0 sum, 1 subtract, 2 multiply and 3 divide. Other codes leave numbers
    /// unchanged, and division by zero is skipped. Int division truncates, e.g. 7 / 2 gives 3.
    /// </summary>
    public void Change(int operation = 0, int valInt = 0, Vector3 valPosition = new Vector3(), string valString = "", float valFloat = 0, float valColorR = 0, float valColorG = 0, float valColorB = 0) {
        if (type == Type.Int) {
            switch (operation) {
                case 0: // Sum
                    val = (int)val + valInt;
                    break;
                case 1: // Subtract
                    val = (int)val - valInt;
                    break;
                case 2: // Multiply
                    val = (int)val * valInt;
                    break;
                case 3: // Divide
                    if (valInt != 0) {
                        val = (int)val / valInt;
                    }
                    break;
            }
        }

        if (type == Type.Position) {
            switch (operation) {
                case 0: // Sum
                    val = (Vector3)val + valPosition;
                    break;
                case 1: // Subtract
                    val = (Vector3)val - valPosition;
                    break;
                // Position scaling uses valFloat, not valPosition.
                case 2: // Multiply
                    val = (Vector3)val * valFloat;
                    break;
                case 3: // Divide
                    if (valFloat != 0) {
                        val = (Vector3)val / valFloat;
                    }
                    break;
            }
        }

        // Strings always append valString, whatever the operation code.
        if (type == Type.String) {
            val = (string)val + valString;
        }

        if (type == Type.Float) {
            switch (operation) {
                case 0: // Sum
                    val = (float)val + valFloat;
                    break;
                case 1: // Subtract
                    val = (float)val - valFloat;
                    break;
                case 2: // Multiply
                    val = (float)val * valFloat;
                    break;
                case 3: // Divide
                    if (valFloat != 0) {
                        val = (float)val / valFloat;
                    }
                    break;
            }
        }

        // Color ignores the operation. The stored hex is parsed, each channel is shifted and
        // clamped to 0..1 (r 0.8 plus 0.5 gives 1), and the result is written back as a string.
        if (type == Type.Color) {
            Color color = MyUtils.GetColorFromString((string)val);
            color.r += valColorR;
            color.g += valColorG;
            color.b += valColorB;
            if (color.r < 0) color.r = 0;
            if (color.g < 0) color.g = 0;
            if (color.b < 0) color.b = 0;
            if (color.r > 1) color.r = 1;
            if (color.g > 1) color.g = 1;
            if (color.b > 1) color.b = 1;
            val = MyUtils.GetStringFromColor(color);
        }
    }

    /// <summary>
    /// The Int max is inclusive because integer Random.Range excludes its upper bound: min 1 and
    /// max 6 call Range(1, 7) and yield 1..6. Position takes x and z inside the box, using Min and
    /// Max so the corners may come in either order, and sets y to 0.
    /// </summary>
    public void _Random(int min, int max, Vector3 lowerLeft, Vector3 upperRight, float minF, float maxF) {
        if (type == Type.Int) {
            val = UnityEngine.Random.Range(min, max + 1);
        }
        if (type == Type.Position) {
            val = new Vector3(UnityEngine.Random.Range(Mathf.Min(lowerLeft.x, upperRight.x), Mathf.Max(lowerLeft.x, upperRight.x)), 0, UnityEngine.Random.Range(Mathf.Min(lowerLeft.z, upperRight.z), Mathf.Max(lowerLeft.z, upperRight.z)));
        }
        if (type == Type.Float) {
            val = UnityEngine.Random.Range(minF, maxF);
        }
    }

    // SAVE -------------------------------------

    public static string Save_Static(VariableObject single) {
        return single.Save();
    }
    /// <summary>
    /// Writes three fields wrapped with the VARIABLEOBJECT marker, which the string constructor
    /// reads back in the same order.
    /// </summary>
    public string Save() {
        string[] saveArr = {
            "" + name,
            "" + (int) type,
            SaveValue(type, val),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "VARIABLEOBJECT");
    }

    public static VariableObject Load(string save) {
        return new VariableObject(save);
    }
    
    private object GetDefaultValue() {
        return GetDefaultValue(type);
    }
    
    /// <summary>
    /// Value kinds get 0, 0f, false or a zero vector, Color gets the string FFFFFF, and every
    /// reference kind gets null.
    /// </summary>
    public static object GetDefaultValue(Type type) {
        switch (type) {
            case Type.Int: return 0;
            case Type.String: return "";
            case Type.Float: return 0f;
            case Type.Color: return "FFFFFF";
            case Type.Position: return new Vector3(0, 0, 0);
            case Type.Int_List: return null;
            case Type.V_Object: return null;
            case Type.V_Object_List: return null;
            case Type.V_Object_SingleOrList: return null;
            case Type.CodeBlock: return null;
            case Type.Condition: return null;
            case Type.Condition_List: return null;
            case Type.Bool: return false;
            case Type.Value: return null;
            case Type.UnitAnim: return null;
            case Type.UnitAnimType: return null;
        }
        return null;
    }

    /// <summary>
    /// A null val is first replaced by the type default, so a null Int saves as 0. Reference kinds
    /// stay null and save as an empty string. String and Color take the default branch and are
    /// stored as their text.
    /// </summary>
    public static string SaveValue(Type type, object val) {
        if (val == null) val = GetDefaultValue(type);
        switch (type) {
            default: return "" + val;
            case Type.Int: return "" + (int)val;
            case Type.Float: return MyUtils.Save_Float((float)val, 1000f);
            case Type.Position: return MyUtils.Save_Vector3((Vector3)val);
            case Type.Bool: return MyUtils.Save_Bool((bool)val);
            case Type.Value: return "";
            case Type.Int_List:
                if (val == null) return "";
                return MyUtils.Save_ListEndPoints<int>((List<int>)val, i => "" + i, "INTLIST");
            case Type.CodeBlock:
                if (val == null) return "";
                return ((UnitActionCodeBlock)val).Save();
            case Type.Condition:
                if (val == null) return "";
                return ((UnitActionCondition)val).Save();
            case Type.Condition_List:
                if (val == null) return "";
                List<UnitActionCondition> conditionList = (List<UnitActionCondition>)val;
                return MyUtils.Save_ListEndPoints<UnitActionCondition>(conditionList, UnitActionCondition.Save_Static, "UNITACTIONCONDITIONLIST");
            case Type.UnitAnim:
                if (val == null) return "";
                return ((V_AnimationSystem.UnitAnim)val).Save();
            case Type.UnitAnimType:
                if (val == null) return "";
                return ((V_AnimationSystem.UnitAnimType)val).Save();
        }
    }

    /// <summary>
    /// Reverses SaveValue. V_Object, V_Object_List and V_Object_SingleOrList fall to the default
    /// branch and load as null, as does Value, so those references are not restored from a save
    /// string.
    /// </summary>
    public static object LoadValue(Type type, string save) {
        switch (type) {
            default: return null;
            case Type.Int: return MyUtils.Parse_Int(save);
            case Type.Float: return MyUtils.Load_Float(save, 1000f);
            case Type.Position: return MyUtils.Load_Vector3(save);
            case Type.Bool: return MyUtils.Load_Bool(save);
            case Type.Int_List: return MyUtils.Load_ListEndPoints<int>(save, MyUtils.Parse_Int, "INTLIST");
            case Type.CodeBlock: return UnitActionCodeBlock.Load(save);
            case Type.Condition: return UnitActionCondition.Load(save);
            case Type.Condition_List:
                return MyUtils.Load_ListEndPoints<UnitActionCondition>(save, UnitActionCondition.Load, "UNITACTIONCONDITIONLIST");
            case Type.String: return save;
            case Type.Color: return save;
            case Type.Value: return null;
            case Type.UnitAnim: return V_AnimationSystem.UnitAnim.Load(save);
            case Type.UnitAnimType: return V_AnimationSystem.UnitAnimType.Load(save);
        }
    }
}
