/*
 * Base class for the single steps of a code block. The enum names each kind of step, and each
 * concrete kind is a class named "UnitActionSingle_" plus the enum name, found by reflection.
 * CreateCodeBlockSingle builds a new step through its parameterless constructor. Load reads the
 * stored type number and passes the whole saved string to the matching class's string constructor.
 * The virtual Setup, Execute, RefreshLinks and GetParamInfoList here do nothing, Save stores only
 * the type, and each kind overrides what it needs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using System;

/* 
 * They can perform functions in the game world like increase health or speed 
 * */
public class UnitActionCodeBlockSingle {
    
    /// <summary>
    /// Save stores this enum as its integer value, so inserting or reordering members changes what
    /// existing saves load as. Member names must also match the UnitActionSingle_ class names that
    /// reflection looks up.
    /// </summary>
    public enum Type {
        NULL,
        DebugAction,
        ShakeCamera,
        TargetKnockbackSlide,
        Dash,
        Teleport,
        CalcPositionDistance,
        CalcPositionDir,
        SpawnPresetAnim_EffectDash,
        DebugString,
        TargetStun,
        TargetingGetClosestTarget,
        TargetingGetTargetList,
        Slide,
        ConditionTest,
        VarSet,
        VarChange,
        TargetSlide,
        ExecuteCodeBlock,
        TargetListKnockbackSlide,
        TargetListStun,
        DashDir, 
        SpawnAnim,
        PlaySound,
        TargetDamage,
        TargetListDamage,
        ExecuteCodeBlockTimer,
        Heal,

        Stun_V2,
        Damage_V2,
        Slide_V2,
        KnockbackSlide_V2,

        CycleArray,
        ObjectGetPosition,
    }
        
    public Type type;

    /// <summary>
    /// Drawn at construction and not saved, so every Load gives a new value.
    /// </summary>
    public int id = UnityEngine.Random.Range(100000, 999999);

    public UnitActionCodeBlockSingle() {
        type = Type.NULL;
    }

    /// <summary>
    /// Used by Load for the NULL type. The result is a plain base step whose type is NULL.
    /// </summary>
    public UnitActionCodeBlockSingle(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = Type.NULL;
    }

    public override string ToString() {
        return "" + type;
    }

    /// <summary>
    /// Kinds without a case fall to the default and show their enum name, so PlaySound shows
    /// "PlaySound". The V2 kinds reuse the older kinds' keys, so Stun_V2 shows the TargetStun text.
    /// </summary>
    public static string GetTypeString(Type type) {
        switch (type) {
            default:
                return "" + type;

            case Type.NULL:                         return "NULL";
            case Type.ShakeCamera:                  return Localization.GetString(Localization.Key.ShakeCamera);
            case Type.TargetKnockbackSlide:         return  Localization.GetString(Localization.Key.TargetKnockbackSlide);
            case Type.Dash:                         return  Localization.GetString(Localization.Key.Dash);
            case Type.Teleport:                     return  Localization.GetString(Localization.Key.Teleport);
            case Type.CalcPositionDistance:         return  Localization.GetString(Localization.Key.CalcPositionDistance);
            case Type.CalcPositionDir:              return  Localization.GetString(Localization.Key.CalcPositionDir);
            case Type.SpawnPresetAnim_EffectDash:   return  Localization.GetString(Localization.Key.SpawnPresetAnim_EffectDash);
            case Type.TargetStun:                   return  Localization.GetString(Localization.Key.TargetStun);
            case Type.TargetingGetClosestTarget:    return  Localization.GetString(Localization.Key.TargetingGetClosestTarget);
            case Type.TargetingGetTargetList:       return  Localization.GetString(Localization.Key.TargetingGetTargetList);
            case Type.Slide:                        return  Localization.GetString(Localization.Key.Slide);
            case Type.ConditionTest:                return  Localization.GetString(Localization.Key.ConditionTest);
            case Type.VarSet:                       return  Localization.GetString(Localization.Key.VarSet);
            case Type.VarChange:                    return  Localization.GetString(Localization.Key.VarChange);
            case Type.TargetSlide:                  return  Localization.GetString(Localization.Key.TargetSlide);
            case Type.ExecuteCodeBlock:             return  Localization.GetString(Localization.Key.ExecuteCodeBlock);

            case Type.Stun_V2:                      return Localization.GetString(Localization.Key.TargetStun);
            case Type.Damage_V2:                    return Localization.GetString(Localization.Key.Damage);
            case Type.Slide_V2:                     return Localization.GetString(Localization.Key.Slide);
            case Type.KnockbackSlide_V2:            return Localization.GetString(Localization.Key.TargetKnockbackSlide);
            case Type.Heal:                         return Localization.GetString(Localization.Key.Heal);
        }
    }
    public string GetTypeString() {
        return GetTypeString(type);
    }

    public virtual bool IsValid(out string message) {
        message = string.Empty;
        return true;
    }

    // Update references
    public virtual void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        
    }

    public virtual string[] GetSoundNamesInUse() {
        return null;
    }

    /// <summary>
    /// Starts from every enum value and removes NULL, the two debug kinds, and the older target and
    /// target-list kinds. That leaves 23 of the 34 values, and the V2 replacements stay in the
    /// list.
    /// </summary>
    public static List<Type> GetUserTypeList() {
        List<Type> typeList = new List<Type>();

        foreach (Type t in Enum.GetValues(typeof (Type))) {
            typeList.Add(t);
        }

        typeList.Remove(Type.NULL);
        typeList.Remove(Type.DebugAction);
        typeList.Remove(Type.DebugString);
        typeList.Remove(Type.TargetStun);
        typeList.Remove(Type.TargetListStun);
        typeList.Remove(Type.TargetDamage);
        typeList.Remove(Type.TargetListDamage);
        typeList.Remove(Type.Slide);
        typeList.Remove(Type.TargetSlide);
        typeList.Remove(Type.TargetKnockbackSlide);
        typeList.Remove(Type.TargetListKnockbackSlide);
        
        return typeList;
    }

    public static UnitActionCodeBlockSingle CreateCodeBlockSingle(Type type) {
        // The UnitActionSingle_ class needs a public parameterless constructor. If no class of
        // that name is found, Type.GetType returns null and the chained call throws.
        ConstructorInfo aUnitActionSingleType = System.Type.GetType("UnitActionSingle_" + type).GetConstructor(new System.Type[] { });
        return (UnitActionCodeBlockSingle)aUnitActionSingleType.Invoke(null);
    }

    public virtual List<ParamInfo> GetParamInfoList() {
        // Do not Save
        List<ParamInfo> list = new List<ParamInfo>();
        
        return list;
    }

    /// <summary>
    /// Setup and Execute receive the owning block's GetVariable, so variable names resolve through
    /// that block's local, secondary and unit lookups.
    /// </summary>
    public virtual void Setup(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {

    }

    public virtual void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {

    }

    public static string Save_Static(UnitActionCodeBlockSingle single) {
        return single.Save();
    }
    /// <summary>
    /// Overrides must keep the type integer as the first field under the CODEBLOCKSINGLE tag,
    /// because Load reads only that field to choose the class.
    /// </summary>
    public virtual string Save() {
        string[] saveSplit = new string[1] {
            (int)type + "",
        };
        return MyUtils.SaveStringWithEndpoints(saveSplit, "CODEBLOCKSINGLE");
    }
    public static UnitActionCodeBlockSingle Load(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        // NULL is the fallback value passed to Parse_Int for the first field.
        Type type = (Type)MyUtils.Parse_Int(saveSplit[0], (int)Type.NULL);
        if (type == Type.NULL) return new UnitActionCodeBlockSingle(save);
        
        // Each kind needs a constructor that takes the full saved string and re-parses the fields
        // itself. If the class lacks one, GetConstructor returns null and the Invoke call throws.
        ConstructorInfo aUnitActionSingleType = System.Type.GetType("UnitActionSingle_" + type).GetConstructor(new System.Type[] { typeof (string) });
        UnitActionCodeBlockSingle instance = (UnitActionCodeBlockSingle) aUnitActionSingleType.Invoke(new object[] {save});
        return instance;
    }
}
