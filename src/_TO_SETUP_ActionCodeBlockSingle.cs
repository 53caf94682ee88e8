/*
 * Defines unit action code blocks that spawn an animation, play a unit sound, damage, heal, stun
 * or knock back target objects, or run another code block after a delay. Every class holds its
 * inputs as VariableParam fields, and each param can resolve to a stored default or a linked
 * variable through the GetVariableFunc passed to Execute. The parameterless constructor builds
 * fresh params with defaults. Save writes the type and each param's save string in a fixed order,
 * wrapped with the "CODEBLOCKSINGLE" endpoints. The string constructor reads them back by the same
 * indices, so any change to the order must be made in both places. RefreshLinks hands the shared
 * action, variable, code block and condition lists to the params, and GetParamInfoList builds the
 * editor entries.
 */
using System.Collections.Generic;
using System;
using CodeMonkey.Utils;
using UnityEngine;

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_SpawnAnim : UnitActionCodeBlockSingle {
    /// <summary>
    /// Save writes these at indices 1 to 6 in the order declared here, after the type at index 0,
    /// and the load constructor reads them at the same indices.
    /// </summary>
    public VariableParam
        params_pos,
        params_dir,
        params_scale,
        params_frameRate,
        params_unitAnim, 
        params_spriteSortingOrder;

    /// <summary>
    /// Builds a new block with default values; saved blocks are rebuilt through the string
    /// constructor instead.
    /// </summary>
    public UnitActionSingle_SpawnAnim() {
        type = Type.SpawnAnim;

        params_pos = new VariableParam {
            paramName = "Position",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };

        // Defaults to (1, 0); Execute keeps only x and y and sets z to 0.
        params_dir = new VariableParam {
            paramName = "Direction",
            variableType = VariableObject.Type.Position,
            defaultValue = new Vector3(1, 0),
        };

        // Stored as a Position-typed param; only x and y are used, and Execute always sets z to 1.
        params_scale = new VariableParam {
            paramName = "Scale",
            variableType = VariableObject.Type.Position,
            defaultValue = new Vector3(1, 1),
        };

        // Execute casts the resolved value to float, so the default must stay a float literal such
        // as 1f and not an int.
        params_frameRate = new VariableParam {
            paramName = "Frame Rate",
            variableType = VariableObject.Type.Float,
            defaultValue = 1f,
        };

        params_unitAnim = new VariableParam {
            paramName = "Animation",
            variableType = VariableObject.Type.UnitAnim,
            defaultValue = UnitAnimDefault.EffectDash,
        };

        // Execute casts the resolved value with (int), so the default must stay a boxed int.
        params_spriteSortingOrder = new VariableParam {
            paramName = "Sprite Sorting Order",
            variableType = VariableObject.Type.Int,
            defaultValue = 0,
        };
    }

    /// <summary>
    /// Reads a save made by Save; int.Parse and VariableParam.Load run on fixed indices, so a save
    /// with fewer than six parts cannot load.
    /// </summary>
    public UnitActionSingle_SpawnAnim(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        // The type is stored as its integer value, so the numbering of Type must stay stable for
        // saved blocks to load as the same kind.
        type = (Type)int.Parse(saveArr[0]);
        params_pos = VariableParam.Load(saveArr[1]);
        params_dir = VariableParam.Load(saveArr[2]);
        params_scale = VariableParam.Load(saveArr[3]);
        params_frameRate = VariableParam.Load(saveArr[4]);
        params_unitAnim = VariableParam.Load(saveArr[5]);
        // Makes sure index 6 holds an entry before it is read, using a default Int param named
        // "Sprite Sorting Order" with value 0, so a save with only six parts still loads with
        // sorting order 0.
        MyUtils.StringArrPushIfIndex(6, ref saveArr, VariableParam.GetDefaultSaveString("Sprite Sorting Order", VariableObject.Type.Int, (object)0));
        params_spriteSortingOrder = VariableParam.Load(saveArr[6]);
    }

    /// <summary>
    /// Passes the shared lists to every param so that each can relink to the variable or object its
    /// name refers to.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_pos.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_dir.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_scale.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_frameRate.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_unitAnim.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_spriteSortingOrder.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    /// <summary>
    /// The editor order differs from the save order, with sorting order before animation; only Save
    /// and the load constructor depend on index order. Frame rate is limited to 0 to 10 and sorting
    /// order to -999 to 999 in the editor.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Position, params_pos));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Direction, params_dir));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Scale, params_scale));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.FrameRate, params_frameRate, 0f, 10f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.SortingOrder, params_spriteSortingOrder, -999, 999));
        paramInfoList.Add(ParamInfo.CreateParamInfo_UnitAnim(Localization.Key.Animation, params_unitAnim));
        return paramInfoList;
    }

    /// <summary>
    /// Each value is resolved through GetVariableFunc and then unboxed with a direct cast, so a
    /// param resolving to a different type throws InvalidCastException. The body material comes
    /// from the unit's V_IObjectTransformBody logic, so unitObject must be non-null and have that
    /// logic.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        Vector3 pos = (Vector3)params_pos.GetValue(GetVariableFunc);
        Vector3 dir = (Vector3)params_dir.GetValue(GetVariableFunc);
        Vector3 scale = (Vector3)params_scale.GetValue(GetVariableFunc);
        float frameRate = (float)params_frameRate.GetValue(GetVariableFunc);
        int spriteSortingOrder = (int)params_spriteSortingOrder.GetValue(GetVariableFunc);

        V_AnimationSystem.UnitAnim unitAnim = (V_AnimationSystem.UnitAnim)params_unitAnim.GetValue(GetVariableFunc);
        
        // Direction and scale are flattened to 2D before use: a dir of (0.7, 0.7, 5) becomes (0.7,
        // 0.7, 0), and a scale of (2, 3, 9) becomes (2, 3, 1).
        V_Object.CreateSkeletonPresetAnim(pos, unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial(), unitAnim, frameRate, new Vector3(dir.x, dir.y, 0f), new Vector3(scale.x, scale.y, 1), spriteSortingOrder);
    }

    /// <summary>
    /// The order of this array defines the indices read by the load constructor: type, pos, dir,
    /// scale, frameRate, unitAnim, then sorting order.
    /// </summary>
    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_pos.Save(),
            params_dir.Save(),
            params_scale.Save(),
            params_frameRate.Save(),
            params_unitAnim.Save(),
            params_spriteSortingOrder.Save(),
        };

        // Uses the same endpoint marker that the load constructor strips.
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_PlaySound : UnitActionCodeBlockSingle {
    /// <summary>
    /// params_sound is an Int param that Execute never reads. It is kept at save index 2, and its
    /// value is used only when loading a save that has no sound name at index 3.
    /// </summary>
    public VariableParam
        params_pos,
        params_sound;
    /// <summary>
    /// The sound name that Execute, GetSoundNamesInUse and the editor work with.
    /// </summary>
    public VariableParam params_soundName;

    public UnitActionSingle_PlaySound() {
        type = Type.PlaySound;

        params_pos = new VariableParam {
            paramName = "Position",
            variableType = VariableObject.Type.Position,
            defaultValue = Vector3.zero,
        };
        params_sound = new VariableParam {
            paramName = "Sound",
            variableType = VariableObject.Type.Int,
            defaultValue = 1,
        };
        // Shares the param name "Sound" with params_sound but is String-typed and defaults to
        // "Sword".
        params_soundName = new VariableParam {
            paramName = "Sound",
            variableType = VariableObject.Type.String,
            defaultValue = "Sword"
        };
    }

    /// <summary>
    /// Reads pos at index 1, the int sound at index 2 and the sound name at index 3.
    /// </summary>
    public UnitActionSingle_PlaySound(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_pos = VariableParam.Load(saveArr[1]);
        params_sound = VariableParam.Load(saveArr[2]);
        // When index 3 is missing, a default String param is built from params_sound's int
        // converted by GetUnitSoundNameFromOldEnumInt. The (int) cast requires that param's
        // default to be a boxed int.
        MyUtils.StringArrPushIfIndex(3, ref saveArr, VariableParam.GetDefaultSaveString("Sound", VariableObject.Type.String, CustomSound.GetUnitSoundNameFromOldEnumInt((int)params_sound.defaultValue)));
        params_soundName = VariableParam.Load(saveArr[3]);
    }

    /// <summary>
    /// Reports the stored default name directly rather than resolving it through a linked variable.
    /// </summary>
    public override string[] GetSoundNamesInUse() {
        return new string[] { (string)params_soundName.defaultValue };
    }

    /// <summary>
    /// Only pos and the sound name are relinked; params_sound is left as loaded.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_pos.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_soundName.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    /// <summary>
    /// Position uses the standard editor entry. The sound is chosen from the user's unit sound
    /// list, and each option carries the CustomSound itself with its display name as the label.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.Position, params_pos));
        List<CustomSound> soundList = CustomSound.GetUserUnitSoundList();
        List<Misc_PickOption.Option> optionList = new List<Misc_PickOption.Option>();
        foreach (CustomSound soundI in soundList) {
            optionList.Add(new Misc_PickOption.Option(soundI, soundI.GetName()));
        }
        paramInfoList.Add(new ParamInfo_PickOption {
            name = Localization.GetString(Localization.Key.Sound),
            GetValFunc = () => params_soundName.defaultValue,
            SetValFunc = (object obj) => {
                // Picking an option stores the sound's internal name, not its display name, so
                // Execute looks sounds up by internal name.
                params_soundName.defaultValue = ((CustomSound)obj).GetNameInternal();
            },
            optionList = optionList,
        });
        return paramInfoList;
    }

    /// <summary>
    /// Plays the sound only when the unit object, its unit info and a sound with the resolved name
    /// on that unit all exist; otherwise it does nothing. The name is looked up in the acting
    /// unit's own sounds.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        Vector3 pos = (Vector3)params_pos.GetValue(GetVariableFunc);
        string unitSoundName = (string)params_soundName.GetValue(GetVariableFunc);
        if (unitObject != null) {
            UnitInfo unitInfo = unitObject.GetLogic<V_ObjectInfo_UnitInfo>().unitInfo;
            if (unitInfo != null) {
                CustomSound unitSound = unitInfo.GetUnitSound(unitSoundName);
                if (unitSound != null) {
                    Sound_Manager.PlaySound(unitSound, pos);
                }
            }
        }
    }

    /// <summary>
    /// params_sound stays at index 2 so that the sound name keeps its place at index 3.
    /// </summary>
    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_pos.Save(),
            params_sound.Save(),
            params_soundName.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_TargetListDamage : UnitActionCodeBlockSingle {
    /// <summary>
    /// The target list param has no default. It is meant to be linked by name to a V_Object_List
    /// variable, which Execute then resolves.
    /// </summary>
    public VariableParam params_targetObjectList, params_damage;

    public UnitActionSingle_TargetListDamage() {
        type = Type.TargetListDamage;

        params_targetObjectList = new VariableParam {
            paramName = "Target Object List",
            variableType = VariableObject.Type.V_Object_List,
        };
        params_damage = new VariableParam {
            paramName = "Damage",
            variableType = VariableObject.Type.Int,
            defaultValue = 10,
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, target list and damage.
    /// </summary>
    public UnitActionSingle_TargetListDamage(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectList = VariableParam.Load(saveArr[1]);
        params_damage = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_damage.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        // The target list is edited only as a variable name, and the picker is restricted to
        // V_Object_List variables; damage is limited to 0 to 999.
        paramInfoList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.TargetObjectList),
            GetValFunc = () => params_targetObjectList.variableName,
            SetValFunc = (string _s) => params_targetObjectList.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object_List },
        });
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.AttackDamage, params_damage, 0, 999));
        return paramInfoList;
    }

    /// <summary>
    /// A null list does nothing. Damage is resolved again for each target, and only non-null
    /// targets with a V_HealthSystem are hit, with unitObject passed as the source. For example, a
    /// list holding one null, one object without health and one with health makes a single Damage
    /// call.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> actedOnObjectList = (List<V_Object>)params_targetObjectList.GetValue(GetVariableFunc);
        if (actedOnObjectList != null) {
            foreach (V_Object actedOnObject in actedOnObjectList) {
                int damage = (int)params_damage.GetValue(GetVariableFunc);
                if (actedOnObject != null && actedOnObject.GetLogic<V_HealthSystem>() != null) {
                    actedOnObject.GetLogic<V_HealthSystem>().Damage(unitObject, damage);
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObjectList.Save(),
            params_damage.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_TargetDamage : UnitActionCodeBlockSingle {
    /// <summary>
    /// Like the list version, but it holds one target object, linked by variable name.
    /// </summary>
    public VariableParam params_targetObject, params_damage;

    public UnitActionSingle_TargetDamage() {
        type = Type.TargetDamage;

        params_targetObject = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object,
        };
        params_damage = new VariableParam {
            paramName = "Damage",
            variableType = VariableObject.Type.Int,
            defaultValue = 10,
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, target and damage.
    /// </summary>
    public UnitActionSingle_TargetDamage(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObject = VariableParam.Load(saveArr[1]);
        params_damage = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_damage.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        // The target is edited only as a variable name, and the picker is restricted to V_Object
        // variables.
        paramInfoList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.TargetObject),
            GetValFunc = () => params_targetObject.variableName,
            SetValFunc = (string _s) => params_targetObject.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object },
        });
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.AttackDamage, params_damage, 0, 999));
        return paramInfoList;
    }

    /// <summary>
    /// A null target, or one without a V_HealthSystem, is skipped; otherwise it takes the resolved
    /// damage once, with unitObject as the source.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        V_Object actedOnObject = (V_Object)params_targetObject.GetValue(GetVariableFunc);
        if (actedOnObject != null) {
            int damage = (int)params_damage.GetValue(GetVariableFunc);
            if (actedOnObject != null && actedOnObject.GetLogic<V_HealthSystem>() != null) {
                actedOnObject.GetLogic<V_HealthSystem>().Damage(unitObject, damage);
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObject.Save(),
            params_damage.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_ExecuteCodeBlockTimer : UnitActionCodeBlockSingle {
    /// <summary>
    /// The code block to run and the delay in seconds before it runs.
    /// </summary>
    public VariableParam
        params_codeBlock,
        params_seconds;

    public UnitActionSingle_ExecuteCodeBlockTimer() {
        type = Type.ExecuteCodeBlockTimer;

        // No default is given, so the code block stays null until it is set in the editor or
        // loaded from a save; IsValid reports that case.
        params_codeBlock = new VariableParam {
            paramName = "Code Block",
            variableType = VariableObject.Type.CodeBlock,
        };
        params_seconds = new VariableParam {
            paramName = "Time",
            variableType = VariableObject.Type.Float,
            defaultValue = 1.5f,
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, code block and seconds.
    /// </summary>
    public UnitActionSingle_ExecuteCodeBlockTimer(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_codeBlock = VariableParam.Load(saveArr[1]);
        params_seconds = VariableParam.Load(saveArr[2]);
    }

    /// <summary>
    /// Checks only the code block's stored default; the delay is not validated here.
    /// </summary>
    public override bool IsValid(out string message) {
        if (params_codeBlock.defaultValue == null) {
            message = "Code Block is null!";
            return false;
        }

        message = string.Empty;
        return true;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_seconds.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        // The editor writes the chosen code block straight into defaultValue, and the delay is
        // limited to 0 to 999 seconds.
        paramInfoList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.CodeBlock),
            GetValFunc = () => (UnitActionCodeBlock)params_codeBlock.defaultValue,
            SetValFunc = (UnitActionCodeBlock codeBlock) => params_codeBlock.defaultValue = codeBlock,
        });
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Time, params_seconds, 0f, 999f));
        return paramInfoList;
    }

    /// <summary>
    /// If the code block resolves to null, nothing is scheduled.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_codeBlock.GetValue(GetVariableFunc);
        if (codeBlock != null) {
            // The target block gets this call's variable lookup as its secondary source, and Setup
            // runs now with the acting unit. Only Execute is delayed, so it runs with the state
            // prepared here: a delay of 1.5 runs the block 1.5 seconds later.
            codeBlock.GetVariableFuncSecondary = GetVariableFunc;
            codeBlock.Setup(unitObject);

            float seconds = (float)params_seconds.GetValue(GetVariableFunc);
            FunctionTimer.Create(() => {
                codeBlock.Execute(unitObject);
            }, seconds);
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_codeBlock.Save(),
            params_seconds.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_Heal : UnitActionCodeBlockSingle {
    /// <summary>
    /// Accepts either a single object or a list; GetObjectList turns both into a list for Execute.
    /// </summary>
    public VariableParam params_targetObjectOrList, params_heal;

    public UnitActionSingle_Heal() {
        type = Type.Heal;

        params_targetObjectOrList = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object_SingleOrList,
        };
        params_heal = new VariableParam {
            paramName = "Heal",
            variableType = VariableObject.Type.Int,
            defaultValue = 10,
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, target and heal amount.
    /// </summary>
    public UnitActionSingle_Heal(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectOrList = VariableParam.Load(saveArr[1]);
        params_heal = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectOrList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_heal.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        // The target is edited through the generic variable-name entry, and the heal amount is
        // limited to 0 to 999.
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObjectOrList));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.HealAmount, params_heal, 0, 999));
        return paramInfoList;
    }

    /// <summary>
    /// Each non-null target with a V_HealthSystem is healed by the amount, which is resolved again
    /// for each target. The healer passed is the acting unit's V_IHeal_Actor logic, so unitObject
    /// must be non-null.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> actedOnObjectList = params_targetObjectOrList.GetObjectList(GetVariableFunc);
        if (actedOnObjectList != null) {
            foreach (V_Object actedOnObject in actedOnObjectList) {
                if (actedOnObject != null) {
                    int heal = (int)params_heal.GetValue(GetVariableFunc);

                    if (actedOnObject != null && actedOnObject.GetLogic<V_HealthSystem>() != null) {
                        actedOnObject.GetLogic<V_HealthSystem>().Heal(unitObject.GetLogic<V_IHeal_Actor>(), heal);
                    }
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObjectOrList.Save(),
            params_heal.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Stuns a single target or a list of targets with an intensity resolved from a Float param.
/// </summary>
public class UnitActionSingle_Stun_V2 : UnitActionCodeBlockSingle {
    public VariableParam params_targetObjectOrList, params_intensity;

    public UnitActionSingle_Stun_V2() {
        type = Type.Stun_V2;

        params_targetObjectOrList = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object_SingleOrList,
        };
        params_intensity = new VariableParam {
            paramName = "Intensity",
            variableType = VariableObject.Type.Float,
            defaultValue = 1f
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, target and intensity.
    /// </summary>
    public UnitActionSingle_Stun_V2(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectOrList = VariableParam.Load(saveArr[1]);
        params_intensity = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectOrList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_intensity.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    /// <summary>
    /// Intensity is limited to 0 to 999 in the editor.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObjectOrList));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Intensity, params_intensity, 0f, 999f));
        return paramInfoList;
    }

    /// <summary>
    /// Targets that are null or lack V_IStun_Actee logic are skipped. Every other target gets
    /// GetStunned with the intensity, which is resolved again for each target.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> actedOnObjectList = params_targetObjectOrList.GetObjectList(GetVariableFunc);
        if (actedOnObjectList != null) {
            foreach (V_Object actedOnObject in actedOnObjectList) {
                if (actedOnObject != null) {
                    float intensity = (float)params_intensity.GetValue(GetVariableFunc);
                    if (actedOnObject != null && actedOnObject.GetLogic<V_IStun_Actee>() != null) {
                        actedOnObject.GetLogic<V_IStun_Actee>().GetStunned(intensity);
                    }
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObjectOrList.Save(),
            params_intensity.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Damages a single target or a list of targets; unlike UnitActionSingle_TargetListDamage, it
/// accepts either form through GetObjectList.
/// </summary>
public class UnitActionSingle_Damage_V2 : UnitActionCodeBlockSingle {
    public VariableParam params_targetObjectOrList, params_damage;

    public UnitActionSingle_Damage_V2() {
        type = Type.Damage_V2;

        params_targetObjectOrList = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object_SingleOrList,
        };
        params_damage = new VariableParam {
            paramName = "Damage",
            variableType = VariableObject.Type.Int,
            defaultValue = 10,
        };
    }

    /// <summary>
    /// Reads exactly three parts: type, target and damage.
    /// </summary>
    public UnitActionSingle_Damage_V2(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectOrList = VariableParam.Load(saveArr[1]);
        params_damage = VariableParam.Load(saveArr[2]);
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectOrList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_damage.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObjectOrList));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Int(Localization.Key.AttackDamage, params_damage, 0, 999));
        return paramInfoList;
    }

    /// <summary>
    /// A null list does nothing. Each non-null target with a V_HealthSystem takes the damage, which
    /// is resolved for each target, with unitObject as the source.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> actedOnObjectList = params_targetObjectOrList.GetObjectList(GetVariableFunc);
        if (actedOnObjectList != null) {
            foreach (V_Object actedOnObject in actedOnObjectList) {
                int damage = (int)params_damage.GetValue(GetVariableFunc);

                if (actedOnObject != null && actedOnObject.GetLogic<V_HealthSystem>() != null) {
                    actedOnObject.GetLogic<V_HealthSystem>().Damage(unitObject, damage);
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObjectOrList.Save(),
            params_damage.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}

/// <summary>
/// Code Blocks with individual parameters
/// </summary>
public class UnitActionSingle_KnockbackSlide_V2 : UnitActionCodeBlockSingle {
    /// <summary>
    /// Targets, slide distance, slide speed, and an optional code block that runs once the slide of
    /// the last valid target completes.
    /// </summary>
    public VariableParam
        params_targetObjectOrList,
        params_distance,
        params_speed,
        params_onKnockbackSlideComplete_codeBlock;

    public UnitActionSingle_KnockbackSlide_V2() {
        type = Type.KnockbackSlide_V2;

        params_targetObjectOrList = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object_SingleOrList,
        };
        params_distance = new VariableParam {
            paramName = "Distance",
            variableType = VariableObject.Type.Float,
            defaultValue = 40f,
        };
        params_speed = new VariableParam {
            paramName = "Speed",
            variableType = VariableObject.Type.Float,
            defaultValue = 10f,
        };
        // Defaults to null, meaning no follow-up code block runs.
        params_onKnockbackSlideComplete_codeBlock = new VariableParam {
            paramName = "OnKnockbackSlideComplete CodeBlock",
            variableType = VariableObject.Type.CodeBlock,
            defaultValue = null,
        };
    }

    /// <summary>
    /// Reads exactly five parts in the order Save writes them.
    /// </summary>
    public UnitActionSingle_KnockbackSlide_V2(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");

        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectOrList = VariableParam.Load(saveArr[1]);
        params_distance = VariableParam.Load(saveArr[2]);
        params_speed = VariableParam.Load(saveArr[3]);
        params_onKnockbackSlideComplete_codeBlock = VariableParam.Load(saveArr[4]);
    }

    /// <summary>
    /// Distance and speed are limited to 0 to 999 in the editor; the completion code block is
    /// optional.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();
        paramInfoList.Add(ParamInfo.CreateParamInfo_VariableName(Localization.Key.TargetObject, params_targetObjectOrList));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 0f, 999f));
        paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Speed, params_speed, 0f, 999f));
        paramInfoList.Add(ParamInfo.CreateParamInfo_CodeBlock(Localization.Key.OnKnockbackSlideComplete, params_onKnockbackSlideComplete_codeBlock));
        return paramInfoList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectOrList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onKnockbackSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    /// <summary>
    /// Filtering happens before the loop so that the last index refers to the last target that will
    /// actually slide. A target is skipped if it is null, has no health system, is dead, or has no
    /// knockback logic.
    /// </summary>
    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        List<V_Object> actedOnObjectList = params_targetObjectOrList.GetObjectList(GetVariableFunc);
        if (actedOnObjectList != null) {
            // Only valid objects
            List<V_Object> validObjectList = new List<V_Object>();
            foreach (V_Object actedOnObject in actedOnObjectList) {
                if (actedOnObject != null && actedOnObject.GetLogic<V_HealthSystem>() != null && !actedOnObject.GetLogic<V_HealthSystem>().IsDead() && actedOnObject.GetLogic<V_IKnockback_Actee>() != null) {
                    validObjectList.Add(actedOnObject);
                }
            }

            for (int i = 0; i < validObjectList.Count; i++) {
                V_Object actedOnObject = validObjectList[i];

                // The push direction runs from the unit to the target, but the destination is
                // measured from the unit's position. With the unit at (0, 0, 0), a target at (3,
                // 4, 0) and distance 40, dir is (0.6, 0.8, 0) and the destination is (24, 32, 0).
                // A target exactly on the unit gives a zero direction, and its destination is the
                // unit's position.
                Vector3 dir = (actedOnObject.GetPosition() - unitObject.GetPosition()).normalized;

                float distance = (float)params_distance.GetValue(GetVariableFunc);
                float speed = (float)params_speed.GetValue(GetVariableFunc);

                // Only the last valid target's slide carries the completion callback, so the
                // follow-up code block runs at most once per Execute, when that slide completes.
                // When no target is valid, it never runs.
                if (i == validObjectList.Count - 1) {
                    // Last one, apply OnKnockbackSlideComplete
                    Action OnKnockbackSlideComplete = () => {
                        // The code block is resolved only when the slide completes, then set up
                        // with this call's variable lookup and executed at once.
                        UnitActionCodeBlock onKnockbackSlideComplete_codeBlock = (UnitActionCodeBlock)params_onKnockbackSlideComplete_codeBlock.GetValue(GetVariableFunc);
                        if (onKnockbackSlideComplete_codeBlock != null) {
                            onKnockbackSlideComplete_codeBlock.GetVariableFuncSecondary = GetVariableFunc;
                            onKnockbackSlideComplete_codeBlock.Setup(unitObject);
                            onKnockbackSlideComplete_codeBlock.Execute(unitObject);
                        }
                    };
                    actedOnObject.GetLogic<V_IKnockback_Actee>().KnockbackSlide(unitObject.GetPosition() + (dir * distance), speed, OnKnockbackSlideComplete);
                } else {
                    // Every earlier target slides with no completion callback.
                    actedOnObject.GetLogic<V_IKnockback_Actee>().KnockbackSlide(unitObject.GetPosition() + (dir * distance), speed, null);
                }
            }
        }
    }

    /// <summary>
    /// The order of this array must match the indices read by the load constructor.
    /// </summary>
    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type).ToString(),
            params_targetObjectOrList.Save(),
            params_distance.Save(),
            params_speed.Save(),
            params_onKnockbackSlideComplete_codeBlock.Save(),
        };

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
