/*
 * Defines the base of the unit condition model: an enum of condition kinds, reflection-based
 * creation and loading of the matching UnitActionCondition_<Type> subclass, and the default
 * behaviour those subclasses override. A condition is saved as a field array that MyUtils wraps
 * with the CODECONDITIONSINGLE marker. The first two fields are the numeric type and the readable
 * name. Load reads the type and hands the whole string to that subclass's string constructor. At
 * runtime Setup binds the unit's variable container, GetCondition builds a V_ICondition from the
 * parameters, and TestCondition caches that object and evaluates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Container to wrap single condition into nice array format
 * */
public class UnitActionCondition {
    /// <summary>
    /// Same marker text as the literal passed to the MyUtils save and load helpers below.
    /// </summary>
    protected const string STR_CODECONDITIONSINGLE = "CODECONDITIONSINGLE";

    /// <summary>
    /// Character set made of ASCII letters, digits, underscore and space.
    /// </summary>
    public const string VALID_NAME_DIC = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_ ";

    public enum Type {
        NULL,
        AlwaysTrue,
        AlwaysFalse,
        ConditionGroup,
        HasTargetInRange,
        HasTargetAmountInRange,
        TestTargetAmountInRange,
        VarTest,
        TestLineOfSight,
        TestListCount,
    }

    /// <summary>
    /// Returns every enum value in declaration order except NULL, so the nine real kinds from
    /// AlwaysTrue to TestListCount.
    /// </summary>
    public static List<Type> GetUserTypeList() {
        List<UnitActionCondition.Type> list = new List<UnitActionCondition.Type>();
        foreach (UnitActionCondition.Type t in System.Enum.GetValues(typeof(UnitActionCondition.Type))) {
            list.Add(t);
        }
        list.Remove(Type.NULL);
        return list;
    }

    /// <summary>
    /// Kinds with a localization key get the localized label; a kind without a case here, such as
    /// TestLineOfSight, falls to the default and shows the raw enum name.
    /// </summary>
    public static string GetTypeString(Type type) {
        switch (type) {
        default:                    return type.ToString();
        case Type.NULL:             return "NULL";
        case Type.AlwaysTrue:       return Localization.GetString(Localization.Key.AlwaysTrue);
        case Type.AlwaysFalse:      return Localization.GetString(Localization.Key.AlwaysFalse);
        case Type.ConditionGroup:   return Localization.GetString(Localization.Key.ConditionGroup);
        case Type.HasTargetInRange: return Localization.GetString(Localization.Key.HasTargetInRange);
        case Type.HasTargetAmountInRange:   return Localization.GetString(Localization.Key.HasTargetAmountInRange);
        case Type.VarTest:          return Localization.GetString(Localization.Key.VarTest);
        }
    }

    public string GetTypeString() {
        return GetTypeString(type);
    }

    /// <summary>
    /// The readable name is the display text; it stays null until it is set or loaded.
    /// </summary>
    public override string ToString() {
        return nameReadable;
    }

    // Logic
    public UnitActionCondition() {
        // A bare instance keeps type NULL, which Save writes as 0 and Load maps back to this base
        // class.
        this.type = Type.NULL;
    }

    /// <summary>
    /// Load uses this for the NULL type: it takes only the name field and sets type to NULL instead
    /// of reading field 0.
    /// </summary>
    public UnitActionCondition(string save) {
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        type = Type.NULL;
        nameReadable = dataArr[1];
    }

    /// <summary>
    /// Unity's integer Random.Range excludes the max, so ids fall in 100000 to 999998; the id is
    /// not part of Save, so every load or Clone draws a new one.
    /// </summary>
    public int id = UnityEngine.Random.Range(100000, 999999);
    public string nameReadable;
    public Type type;
    /// <summary>
    /// Set by Setup and read by GetVariable; it is null until Setup has run.
    /// </summary>
    public VariableObjectContainer unitVariableContainer;
    /// <summary>
    /// Filled by the base GetCondition or by TestCondition and never cleared, so an instance keeps
    /// the first condition it built.
    /// </summary>
    private V_ICondition cachedCondition;

    /// <summary>
    /// The base version accepts every configuration and returns an empty message.
    /// </summary>
    public virtual bool IsValid(out string message) {
        message = "";
        return true;
    }

    /// <summary>
    /// The base has no parameters to relink; subclasses pass the lists on to each of their
    /// VariableParams.
    /// </summary>
    public virtual void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) { }

    public virtual List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        return paramInfoList;
    }

    /// <summary>
    /// Builds the class name from the enum name, e.g. Type.VarTest becomes
    /// "UnitActionCondition_VarTest", and calls its parameterless constructor; this depends on
    /// System.Type.GetType finding a class with exactly that name.
    /// </summary>
    public static UnitActionCondition CreateCondition(Type type) {
        return (UnitActionCondition)System.Type.GetType("UnitActionCondition_" + type.ToString()).GetConstructor(new System.Type[0]).Invoke(null);
    }

    /// <summary>
    /// Copies through a Save/Load round trip, so only saved fields carry over; the cache and the
    /// variable container start empty and the id is drawn again.
    /// </summary>
    public UnitActionCondition Clone() {
        UnitActionCondition copy = Load(Save());
        return copy;
    }

    /*
     * Virtual
     * */
    public virtual V_ICondition GetCondition(V_Object unitObject) {
        // Base default: a condition that is always true, built once and then reused.
        if (cachedCondition != null) return cachedCondition;

        //Default: AlwaysTrue
        cachedCondition = new V_Condition(delegate { return true; });
        return cachedCondition;
    }


    /// <summary>
    /// Fetches the container from the unit's V_ObjectLogic_UnitVariables; this must run before
    /// GetVariable, and so before GetCondition in subclasses that read parameters.
    /// </summary>
    public virtual void Setup(V_Object unitObject) {
        unitVariableContainer = unitObject.GetLogic<V_ObjectLogic_UnitVariables>().GetUnitVariableObjectContainer();
    }

    /*
     * Shared Logic
     * */
    public bool TestCondition(V_Object unitObject) {
        // Subclass overrides build a new object on each call, but this caches whatever they
        // return, so parameter changes after the first test do not affect this instance.
        if (cachedCondition == null) {
            cachedCondition = GetCondition(unitObject);
        }
        return cachedCondition.TestCondition();
    }

    /// <summary>
    /// Matches Func&lt;string, VariableObject&gt;, so subclasses pass it to VariableParam.GetValue
    /// as the variable lookup.
    /// </summary>
    public VariableObject GetVariable(string variableName) {
        return unitVariableContainer.GetVariable(variableName);
    }

    /*
     * Save/Load
     * */
    public static string Save_Static(UnitActionCondition single) {
        // Static wrapper around the virtual Save.
        return single.Save();
    }

    /// <summary>
    /// Two fields: the type as integer text and the readable name. Subclasses append their
    /// parameters after these, in the same order their string constructors read them.
    /// </summary>
    public virtual string Save() {
        string[] dataArr = new string[] {
            (int)type + "",
            nameReadable,
        };
        return MyUtils.SaveStringWithEndpoints(dataArr, "CODECONDITIONSINGLE");
    }

    /*
     * Load an instance from string
     * */
    public static UnitActionCondition Load(string save) {
        // Null or empty input gives null instead of an instance.
        if(save == null || save == "") { return null; }
        string[] dataArr = MyUtils.LoadStringWithEndpoints(save, "CODECONDITIONSINGLE");
        // Field 0 is the integer type, e.g. "4" maps to HasTargetInRange.
        Type type = (Type)MyUtils.Parse_Int(dataArr[0]);
        if (type == Type.NULL) {
            //Null Reference
            return new UnitActionCondition(save);
        }
        // Finds the subclass by the same naming rule as CreateCondition and invokes its string
        // constructor with the full save text, which parses its own fields.
        System.Reflection.ConstructorInfo ci = System.Type.GetType("UnitActionCondition_" + type.ToString()).GetConstructor(new System.Type[] { typeof(string) });
        UnitActionCondition single = (UnitActionCondition)ci.Invoke(new object[] { save });
        return single;
    }

}
