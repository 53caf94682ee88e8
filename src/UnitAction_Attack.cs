/*
 * Defines a melee attack unit action. When it is added to a unit, it builds a
 * V_AttackAnimated_Melee from the range, damage, speed, cancel distance, animation and damage
 * trigger. It then wraps that attack in a V_ObjectLogic_AttackSingleTarget, which uses
 * targetRange, the unit's team and two priorities. Three optional code blocks are hooked to the
 * attack's begin, complete and animation-trigger events, and an optional condition decides whether
 * an attack may start. RefreshLinks rebinds these blocks and the condition to shared instances by
 * name, and Save and the string constructor read and write sixteen indexed fields.
 */
using V_AnimationSystem;
using UnityEngine;
using System; 
using System.Collections.Generic;

/// <summary>
/// Attack Unit Action
/// </summary>
public class UnitAction_Attack : UnitAction {
    /// <summary>
    /// Passed to the melee attack. The default is 20.
    /// </summary>
    public float attackRange;
    public float attackSpeed;
    public int attackDamage;
    /// <summary>
    /// Passed to the melee attack together with attackRange. The default is 35, which is larger
    /// than the default range of 20.
    /// </summary>
    public float cancelAttackDistance;

    /// <summary>
    /// Passed to the single-target logic as its range. The default is 70, wider than the default
    /// attack range of 20.
    /// </summary>
    public float targetRange;
    public UnitAnimType unitAnimType;
    public string damageTrigger;
    /// <summary>
    /// Both priorities go to V_ObjectLogic_AttackSingleTarget, logicPriority first. The defaults
    /// are 50 and 90.
    /// </summary>
    public int logicPriority;
    public int attackLogicPriority;
    /// <summary>
    /// Holds a sound's internal name. When the action is added, the name is resolved to a
    /// CustomSound through the unit's UnitInfo.
    /// </summary>
    public string attackSoundName;

    /// <summary>
    /// All four are optional. A null hook is skipped when its event fires, and a null condition is
    /// replaced by an always-true condition.
    /// </summary>
    public UnitActionCodeBlock onStartAttackAnim;
    public UnitActionCodeBlock onAfterAttackAnim;
    public UnitActionCodeBlock onAttackTrigger;
    public UnitActionCondition conditionCanStartAttack;

    public UnitAction_Attack() {
        type = Type.Attack;
    }

    /// <summary>
    /// Index 0 holds the type as Save writes it, but it is not parsed here; the type is always set
    /// to Attack. Indices 1–13 follow the order Save uses.
    /// </summary>
    public UnitAction_Attack(string save) {
        string[] saveArray = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");
        type = Type.Attack;

        nameReadable = saveArray[1];
        attackRange = MyUtils.Load_Float(saveArray[2], 1000f);
        attackSpeed = MyUtils.Load_Float(saveArray[3], 1000f);
        attackDamage = MyUtils.Parse_Int(saveArray[4]);
        cancelAttackDistance = MyUtils.Load_Float(saveArray[5], 1000f);
        targetRange = MyUtils.Load_Float(saveArray[6], 1000f);
        unitAnimType = UnitAnimType.Load(saveArray[7]);
        damageTrigger = saveArray[8];
        logicPriority = MyUtils.Parse_Int(saveArray[9]);
        attackLogicPriority = MyUtils.Parse_Int(saveArray[10]);
        onStartAttackAnim = UnitActionCodeBlock.Load(saveArray[11]);
        onAfterAttackAnim = UnitActionCodeBlock.Load(saveArray[12]);
        onAttackTrigger = UnitActionCodeBlock.Load(saveArray[13]);
        // StringArrPushIfIndex is called with index 14 and the default "1" before that index is
        // read. A numeric value there is mapped to a sound name through
        // GetUnitSoundNameFromOldEnumInt, and any other text is used as the sound name directly.
        MyUtils.StringArrPushIfIndex(14, ref saveArray, "1");
        int old_attackSoundName;
        if(int.TryParse(saveArray[14], out old_attackSoundName)) {
            attackSoundName = CustomSound.GetUnitSoundNameFromOldEnumInt(old_attackSoundName);
        } else {
            attackSoundName = saveArray[14];
        }

        // The condition at index 15 gets the same StringArrPushIfIndex call, with an empty-string
        // default.
        MyUtils.StringArrPushIfIndex(15, ref saveArray, string.Empty);
        conditionCanStartAttack = UnitActionCondition.Load(saveArray[15]);
    }

    /// <summary>
    /// The defaults give the "dSwordShield_Attack" animation, damage on the "ATTACK_HIT" trigger,
    /// the "Sword" sound, and no hooks or condition.
    /// </summary>
    public override void SetupDefaultValues() {
        attackRange = 20;
        attackSpeed = 1;
        attackDamage = 30;
        cancelAttackDistance = 35;

        targetRange = 70;
        unitAnimType = UnitAnimType.GetUnitAnimType("dSwordShield_Attack");
        damageTrigger = "ATTACK_HIT";
        logicPriority = 50;
        attackLogicPriority = 90;
        attackSoundName = "Sword";
        onStartAttackAnim = null;
        onAfterAttackAnim = null;
        onAttackTrigger = null;
        conditionCanStartAttack = null;
    }

    /// <summary>
    /// Only the animation is required; every hook and the condition are optional.
    /// </summary>
    public override bool IsValid(out string message) {
        if(unitAnimType == null) {
            message = "Must have Animation!";
            return false;
        } else {
            message = string.Empty;
            return true;
        }
    }

    /// <summary>
    /// Reports the one sound this action refers to, by its stored internal name.
    /// </summary>
    public override string[] GetSoundNamesInUse() {
        return new string[] { attackSoundName };
    }

    /// <summary>
    /// Uses the same name matching as the other actions, applied to three code blocks and one
    /// condition. Each non-null field is replaced by the first list entry with the same
    /// nameReadable, and that entry is then refreshed. A name with no match sets the field to null,
    /// so that hook or condition is dropped.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        if(onStartAttackAnim != null) {
            bool foundCodeBlock = false;
            foreach(UnitActionCodeBlock codeBlock in codeBlockList) {
                if(codeBlock.nameReadable == onStartAttackAnim.nameReadable) {
                    onStartAttackAnim = codeBlock;
                    onStartAttackAnim.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCodeBlock = true;
                    break;
                }
            }
            if(!foundCodeBlock) onStartAttackAnim = null;
        }
            
        if(onAfterAttackAnim != null) {
            bool foundCodeBlock = false;
            foreach(UnitActionCodeBlock codeBlock in codeBlockList) {
                if(codeBlock.nameReadable == onAfterAttackAnim.nameReadable) {
                    onAfterAttackAnim = codeBlock;
                    onAfterAttackAnim.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCodeBlock = true;
                    break;
                }
            }
            if(!foundCodeBlock) onAfterAttackAnim = null;
        }
            
        if(onAttackTrigger != null) {
            bool foundCodeBlock = false;
            foreach(UnitActionCodeBlock codeBlock in codeBlockList) {
                if(codeBlock.nameReadable == onAttackTrigger.nameReadable) {
                    onAttackTrigger = codeBlock;
                    onAttackTrigger.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCodeBlock = true;
                    break;
                }
            }
            if(!foundCodeBlock) onAttackTrigger = null;
        }
            
        if(conditionCanStartAttack != null) {
            bool foundCondition = false;
            foreach(UnitActionCondition condition in conditionList) {
                if(condition.nameReadable == conditionCanStartAttack.nameReadable) {
                    conditionCanStartAttack = condition;
                    conditionCanStartAttack.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCondition = true;
                    break;
                }
            }
            if(!foundCondition) conditionCanStartAttack = null;
        }
    }
    
    
    
    
    /// <summary>
    /// Clones every non-null hook and the condition so each unit works on its own copies. The
    /// condition clone is set up at once because GetCondition is taken from it further down. The
    /// code block clones are set up at the end, after the logic is registered.
    /// </summary>
    public override void AddAction(V_Object unitObject) {
        UnitActionCondition cloned_conditionCanStartAttack = null;
        UnitActionCodeBlock cloned_onStartAttackAnim = null;
        UnitActionCodeBlock cloned_onAfterAttackAnim = null;
        UnitActionCodeBlock cloned_onAttackTrigger = null;
        if(conditionCanStartAttack != null) {
            cloned_conditionCanStartAttack = conditionCanStartAttack.Clone();
            cloned_conditionCanStartAttack.Setup(unitObject);
        }
        if(onStartAttackAnim != null) {
            cloned_onStartAttackAnim = onStartAttackAnim.Clone();
        }
        if(onAfterAttackAnim != null) {
            cloned_onAfterAttackAnim = onAfterAttackAnim.Clone();
        }
        if(onAttackTrigger != null) {
            cloned_onAttackTrigger = onAttackTrigger.Clone();
        }

        // The walker and animation components are fetched from the unit's own logic. The same two
        // are passed again to the single-target logic below.
        V_AttackAnimated_Melee attackAnimated =
        new V_AttackAnimated_Melee(
            unitObject,
            unitObject.GetLogic<V_ObjectWalkerAnimated>(),
            unitObject.GetLogic<V_UnitAnimation>(),
            attackRange,
            attackDamage,
            attackSpeed,
            cancelAttackDistance,
            unitAnimType,
            damageTrigger
        );

        // If the unit has no UnitInfo, no sound is set on the attack and attackSoundName is not
        // used.
        UnitInfo unitInfo = unitObject.GetLogic<V_ObjectInfo_UnitInfo>().unitInfo;
        if(unitInfo != null) {
            CustomSound sound = unitInfo.GetUnitSound(attackSoundName);
            attackAnimated.SetAttackSound(sound);
        }

        // The handlers capture the clones and check them for null each time an event fires, so a
        // hook that is not set does nothing.
        attackAnimated.OnBeginAttack += (object sender, V_IAttack_Class.OnBeginAttackEventArgs e) => {
            if(cloned_onStartAttackAnim != null) cloned_onStartAttackAnim.Execute(unitObject);
        };
        attackAnimated.OnCompleteAttack += (object sender, V_IAttack_Class.OnCompleteAttackEventArgs e) => {
            if(cloned_onAfterAttackAnim != null) cloned_onAfterAttackAnim.Execute(unitObject);
        };
        attackAnimated.OnAnimTrigger += (object sender, V_IAttackAnimated_Class.OnAnimTriggerEventArgs e) => {
            if(cloned_onAttackTrigger != null) cloned_onAttackTrigger.Execute(unitObject);
        };

        // When no condition is configured, an attack may always start.
        V_ICondition condition = V_Condition.GetAlwaysTrue();
        if(cloned_conditionCanStartAttack != null) {
            condition = cloned_conditionCanStartAttack.GetCondition(unitObject);
        }

        // Passes in the unit's targeting logic, team, walker, animation and super logic, together
        // with targetRange, the melee attack, both priorities and the start condition.
        unitObject.AddActiveLogic(
            new V_ObjectLogic_AttackSingleTarget(
                unitObject,
                unitObject.GetLogic<V_ITarget_Actor>(),
                unitObject.GetTeam(),
                unitObject.GetLogic<V_ObjectWalkerAnimated>(),
                unitObject.GetLogic<V_UnitAnimation>(),
                null,
                targetRange,
                attackAnimated,
                unitObject.GetSuperLogic(),
                logicPriority,
                attackLogicPriority,
                condition
            )
        );
            
        if(cloned_onStartAttackAnim != null) {
            cloned_onStartAttackAnim.Setup(unitObject);
        }
        if(cloned_onAfterAttackAnim != null) {
            cloned_onAfterAttackAnim.Setup(unitObject);
        }
        if(cloned_onAttackTrigger != null) {
            cloned_onAttackTrigger.Setup(unitObject);
        }
    }

    /// <summary>
    /// Getters and setters close over this instance, so edits write straight into the fields.
    /// Numeric fields are limited to 0–999, and the damage trigger to 30 characters drawn from
    /// letters, digits and underscore.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.AttackDistance),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return attackRange; },
            SetValFunc = (float _f) => { attackRange = _f; }
        } );
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.AttackCancelDistance),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return cancelAttackDistance; },
            SetValFunc = (float _f) => { cancelAttackDistance = _f; }
        } );
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.AttackSpeed),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return attackSpeed; },
            SetValFunc = (float _f) => { attackSpeed = _f; }
        } );
        paramList.Add(new ParamInfo_Int {
            name = Localization.GetString(Localization.Key.AttackDamage),
            minValue = 0,
            maxValue = 999,
            GetValFunc = () => { return attackDamage; },
            SetValFunc = (int _i) => { attackDamage = _i; }
        } );
        paramList.Add(new ParamInfo_UnitAnimType {
            name = Localization.GetString(Localization.Key.Animation),
            GetValFunc = () => { return unitAnimType; },
            SetValFunc = (UnitAnimType _u) => { unitAnimType = _u; }
        } );
        paramList.Add(new ParamInfo_String {
            name = Localization.GetString(Localization.Key.DamageTrigger),
            GetValFunc = () => { return damageTrigger; },
            SetValFunc = (string _s) => { damageTrigger = _s; },
            maxChars = 30,
            validDictionary = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_"
        } );
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.TargetRange),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return targetRange; },
            SetValFunc = (float _f) => { targetRange = _f; }
        } );
        paramList.Add(new ParamInfo_Int {
            name = Localization.GetString(Localization.Key.LogicPriority),
            minValue = 0,
            maxValue = 999,
            GetValFunc = () => { return logicPriority; },
            SetValFunc = (int _i) => { logicPriority = _i; }
        } );
        paramList.Add(new ParamInfo_Int {
            name = Localization.GetString(Localization.Key.AttackLogicPriority),
            minValue = 0,
            maxValue = 999,
            GetValFunc = () => { return attackLogicPriority; },
            SetValFunc = (int _i) => { attackLogicPriority = _i; }
        } );
        // The sound options are rebuilt from the user sound list each time the parameters are
        // requested. Options are shown by GetName, the setter stores GetNameInternal, and the
        // getter returns the stored string.
        List<CustomSound> userUnitSoundList = CustomSound.GetUserUnitSoundList();
        List<Misc_PickOption.Option> soundOptionList = new List<Misc_PickOption.Option>();
        foreach(CustomSound entry in userUnitSoundList) {
            soundOptionList.Add( new Misc_PickOption.Option(entry, entry.GetName()) );
        }
        paramList.Add(new ParamInfo_PickOption {
            name = Localization.GetString(Localization.Key.Sound),
            GetValFunc = () => { return attackSoundName; },
            SetValFunc = (object obj) => { attackSoundName = ((CustomSound)obj).GetNameInternal(); },
            optionList = soundOptionList
        } );
        paramList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnAttackBegin),
            GetValFunc = () => { return onStartAttackAnim; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { onStartAttackAnim = codeBlock; }
        } );
        paramList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnAttackComplete),
            GetValFunc = () => { return onAfterAttackAnim; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { onAfterAttackAnim = codeBlock; }
        } );
        paramList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnAttackTrigger),
            GetValFunc = () => { return onAttackTrigger; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { onAttackTrigger = codeBlock; }
        } );
        paramList.Add(new ParamInfo_Condition {
            name = Localization.GetString(Localization.Key.CanStartAttack),
            GetValFunc = () => { return conditionCanStartAttack; },
            SetValFunc = (UnitActionCondition condition) => { conditionCanStartAttack = condition; }
        } );

        return paramList;
    }
    
    /// <summary>
    /// Writes sixteen entries in the order the string constructor reads them, with the sound name
    /// at index 14 and the condition at index 15. Null hooks and a null condition are written as
    /// empty strings.
    /// </summary>
    public override string Save() {
        string[] saveArray = new string[] {
            ((int)type).ToString(),
            nameReadable,
            MyUtils.Save_Float(attackRange, 1000f),
            MyUtils.Save_Float(attackSpeed, 1000f),
            attackDamage.ToString(),
            MyUtils.Save_Float(cancelAttackDistance, 1000f),
            MyUtils.Save_Float(targetRange, 1000f),
            unitAnimType.Save(),
            damageTrigger,
            logicPriority.ToString(),
            attackLogicPriority.ToString(),
            (onStartAttackAnim == null) ? string.Empty : onStartAttackAnim.Save(),
            (onAfterAttackAnim == null) ? string.Empty : onAfterAttackAnim.Save(),
            (onAttackTrigger == null) ? string.Empty : onAttackTrigger.Save(),
            attackSoundName,
            (conditionCanStartAttack == null) ? string.Empty : conditionCanStartAttack.Save()
        };
        return MyUtils.SaveStringWithEndpoints(saveArray, "UNITACTION");
    }
    
}
