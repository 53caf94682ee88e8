/*
 * Defines an animated unit action as a template. It has a required condition and code block, an
 * animation with speed and trigger, two cooldowns, a logic priority, and optional blocks for
 * animation start and completion. AddAction turns the template into per-unit logic: it clones the
 * condition and every block, then adds a V_ObjectLogic_AnimatedAction that receives the cloned
 * condition and a delegate running the cloned action block. The optional clones are hooked to that
 * logic's begin and complete events. After loading, RefreshLinks rebinds the references to the
 * shared lists by readable name, and Save and the string constructor keep twelve fields in one
 * fixed order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeHelpers;
using System;

/*
 * Actions that must be performed when conditions are met and the base unit is not busy with other animations or actions
 * When main action begins the animation and after the animation is finished it can execute extra actions (optional)
 * */
public class UnitAction_ActionAnimated : UnitAction {

    /// <summary>
    /// This is a template condition. AddAction clones it per unit, so later edits reach only units
    /// added afterwards.
    /// </summary>
    public UnitActionCondition actionCondition;
    /// <summary>
    /// Both timers are copied into new V_ICooldown_Class objects when AddAction runs, so changing
    /// them affects only later calls.
    /// </summary>
    public float testConditionCooldownTimer;
    public float actionCooldownTimer;

    public UnitActionCodeBlock actionCodeBlock;

    public V_AnimationSystem.UnitAnimType unitAnimType;
    public float frameRateMod;

    public string trigger;

    /// <summary>
    /// Passed unchanged to the animated action logic; the editor limits it to 0 through 999.
    /// </summary>
    public int logicPriority;

    /// <summary>
    /// Optional blocks: null means nothing runs on that animation event.
    /// </summary>
    public UnitActionCodeBlock onStartAnim;
    public UnitActionCodeBlock onAfterAnim;

    public UnitAction_ActionAnimated() {
        type = Type.ActionAnimated;
    }

    public UnitAction_ActionAnimated(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");
        // Indices 0 to 11 mirror the field order in Save.
        type = (Type)Int32.Parse(saveSplit[0]);
        nameReadable = saveSplit[1];
        // These Load_Float calls pass the same 1000f argument as the Save_Float calls in Save, and
        // the two must stay in step.
        testConditionCooldownTimer = MyUtils.Load_Float(saveSplit[2], 1000f);
        actionCooldownTimer = MyUtils.Load_Float(saveSplit[3], 1000f);
        actionCodeBlock = UnitActionCodeBlock.Load(saveSplit[4]);
        actionCondition = UnitActionCondition.Load(saveSplit[5]);
        unitAnimType = V_AnimationSystem.UnitAnimType.Load(saveSplit[6]);
        frameRateMod = MyUtils.Load_Float(saveSplit[7], 1000f);
        trigger = saveSplit[8];
        logicPriority = MyUtils.Parse_Int(saveSplit[9]);

        // An empty entry at index 10 or 11 makes UnitActionCodeBlock.Load return null, so the
        // optional blocks stay unset.
        MyUtils.StringArrPushIfIndex(10, ref saveSplit, "");
        onStartAnim = UnitActionCodeBlock.Load(saveSplit[10]);
        MyUtils.StringArrPushIfIndex(11, ref saveSplit, "");
        onAfterAnim = UnitActionCodeBlock.Load(saveSplit[11]);
    }

    public override void SetupDefaultValues() {
        // The required condition and block start empty, so IsValid fails until both are chosen.
        actionCondition = null;
        actionCodeBlock = null;

        unitAnimType = V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Idle");

        testConditionCooldownTimer = 0.2f;
        actionCooldownTimer = 1f;

        frameRateMod = 1f;
        trigger = "TRIGGER";

        logicPriority = 100;

        onStartAnim = null;
        onAfterAnim = null;
    }

    public override bool IsValid(out string message) {
        // The checks run in this order, and only the first missing item is reported.
        if (actionCondition == null) { message = "Must have Condition!"; return false; }
        if (actionCodeBlock == null) { message = "Must have Code Block!"; return false; }
        if (unitAnimType == null) { message = "Must have Animation!"; return false; }

        message = string.Empty;
        return true;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        if (actionCodeBlock != null) {
            bool found = false;
            foreach (UnitActionCodeBlock item in codeBlockList) {
                // Matches by readable name and takes the first block with that name, so duplicate
                // names bind to the earliest one. The matched block then refreshes its own steps.
                if (item.nameReadable == actionCodeBlock.nameReadable) {
                    actionCodeBlock = item;
                    actionCodeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    found = true;
                    break;
                }
            }
            // A block whose name no longer exists in the list is dropped rather than kept as a
            // stale copy.
            if (found == false) actionCodeBlock = null;
        }
        if (actionCondition != null) {
            bool found = false;
            foreach (UnitActionCondition item in conditionList) {
                if (item.nameReadable == actionCondition.nameReadable) {
                    actionCondition = item;
                    actionCondition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    found = true;
                    break;
                }
            }
            if (found == false) actionCondition = null;
        }
        // The optional blocks are rebound the same way and dropped when their name is gone.
        if (onStartAnim != null) {
            bool found = false;
            foreach (UnitActionCodeBlock item in codeBlockList) {
                if (item.nameReadable == onStartAnim.nameReadable) {
                    onStartAnim = item;
                    onStartAnim.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    found = true;
                    break;
                }
            }
            if (found == false) onStartAnim = null;
        }
        if (onAfterAnim != null) {
            bool found = false;
            foreach (UnitActionCodeBlock item in codeBlockList) {
                if (item.nameReadable == onAfterAnim.nameReadable) {
                    onAfterAnim = item;
                    onAfterAnim.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    found = true;
                    break;
                }
            }
            if (found == false) onAfterAnim = null;
        }
    }

    public override void AddAction(V_Object unitObject) {
        // Missing required parts make this call a silent no-op; IsValid is where the problem is
        // reported.
        if (actionCodeBlock == null) return;
        if (actionCondition == null) return;

        // Optional codeblocks
        UnitActionCodeBlock cloned_onStartAnim = null;
        UnitActionCodeBlock cloned_onAfterAnim = null;
        // Cloning gives each unit its own variable containers and steps, so state set while
        // running on one unit does not reach the template or other units.
        if (onStartAnim != null) { cloned_onStartAnim = onStartAnim.Clone(); }
        if (onAfterAnim != null) { cloned_onAfterAnim = onAfterAnim.Clone(); }

        UnitActionCondition clonedCondition = actionCondition.Clone();

        // The clone is set up for this unit before GetCondition is asked for the condition further
        // down.
        clonedCondition.Setup(unitObject);

        UnitActionCodeBlock clonedActionCodeBlock = actionCodeBlock.Clone();
        Action action = delegate () {
            clonedActionCodeBlock.Execute(unitObject);
        };

        V_ObjectLogic_AttackSingleTarget attackSingleTarget = unitObject.GetLogic<V_ObjectLogic_AttackSingleTarget>();

        // Returns the normalised direction from the unit to its last active target. For example, a
        // unit at (0,0) and a target at (3,4) give (0.6,0.8). With no target it falls back to
        // (0,-1).
        Func<Vector3> GetDirNormalized = () => {
            V_Object target = attackSingleTarget.GetLastActiveTarget();
            if (target != null) {
                return (target.GetPosition() - unitObject.GetPosition()).normalized;
            } else {
                return new Vector3(0, -1); // Point down
            }
        };

        // Timer values are read now into fresh cooldown objects. The action delegate and the event
        // handlers hold the clones, not the template fields.
        V_ObjectLogic_AnimatedAction testConditionAction = new V_ObjectLogic_AnimatedAction(unitObject, clonedCondition.GetCondition(unitObject), unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_IObjectWalker>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), unitAnimType, GetDirNormalized, frameRateMod, trigger, new V_ICooldown_Class(testConditionCooldownTimer, true), new V_ICooldown_Class(actionCooldownTimer, true), action, unitObject.GetSuperLogic(), logicPriority, false);

        // Optional trigger OnBeginAnimation and OnCompleteAnimation
        testConditionAction.OnBeginAnimation += (object sender, V_ObjectLogic_AnimatedAction.OnBeginAnimationEventArgs e) => {
            // Each handler checks its clone for null, so an unset optional block simply skips the
            // event.
            if (cloned_onStartAnim != null) { cloned_onStartAnim.Execute(unitObject); }
        };
        testConditionAction.OnCompleteAnimation += (object sender, V_ObjectLogic_AnimatedAction.OnCompleteAnimationEventArgs e) => {
            if (cloned_onAfterAnim != null) { cloned_onAfterAnim.Execute(unitObject); }
        };

        // The logic is added before the cloned blocks are set up. Setup binds each block to the
        // unit's variable container, which its GetVariable uses as a fallback.
        unitObject.AddActiveLogic(testConditionAction);
        clonedActionCodeBlock.Setup(unitObject);

        if (cloned_onStartAnim != null) { cloned_onStartAnim.Setup(unitObject); }
        if (cloned_onAfterAnim != null) { cloned_onAfterAnim.Setup(unitObject); }
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> list = new List<ParamInfo>();

        // Each entry reads and writes this template's field through its getter and setter, so new
        // values reach units only through later AddAction calls.
        list.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.TestConditionTimer),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = delegate () {
                return testConditionCooldownTimer;
            },
            SetValFunc = delegate (float _f) {
                testConditionCooldownTimer = _f;
            },
        });
        list.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.CooldownTimer),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = delegate () {
                return actionCooldownTimer;
            },
            SetValFunc = delegate (float _f) {
                actionCooldownTimer = _f;
            },
        });
        list.Add(new ParamInfo_Float() {
            name = Localization.GetString(Localization.Key.AnimationSpeed),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = delegate () {
                return frameRateMod;
            },
            SetValFunc = delegate (float _f) {
                frameRateMod = _f;
            },
        });
        list.Add(new ParamInfo_UnitAnimType {
            name = Localization.GetString(Localization.Key.Animation),
            GetValFunc = delegate () {
                return unitAnimType;
            },
            SetValFunc = delegate (V_AnimationSystem.UnitAnimType _u) {
                unitAnimType = _u;
            },
        });
        // The trigger is limited to 30 characters from the listed set, which is VALID_NAME_DIC
        // without the space.
        list.Add(new ParamInfo_String {
            name = Localization.GetString(Localization.Key.AnimationTrigger),
            GetValFunc = delegate () {
                return trigger;
            },
            SetValFunc = delegate (string _s) {
                trigger = _s;
            },
            maxChars = 30,
            validDictionary = "abcdefghijklmnopqrstuvxywzABCDEFGHIJKLMNOPQRSTUVXYWZ0123456789_"
        });
        list.Add(new ParamInfo_Int {
            name = Localization.GetString(Localization.Key.LogicPriority),
            minValue = 0,
            maxValue = 999,
            GetValFunc = delegate () {
                return logicPriority;
            },
            SetValFunc = delegate (int _i) {
                logicPriority = _i;
            },
        });
        list.Add(new ParamInfo_Condition {
            name = Localization.GetString(Localization.Key.Condition),
            GetValFunc = delegate () {
                return actionCondition;
            },
            SetValFunc = delegate (UnitActionCondition condition) {
                actionCondition = condition;
            },
        });
        list.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.CodeBlock),
            GetValFunc = delegate () {
                return actionCodeBlock;
            },
            SetValFunc = delegate (UnitActionCodeBlock codeBlock) {
                actionCodeBlock = codeBlock;
            },
        });
        list.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnAnimStart),
            GetValFunc = delegate () {
                return onStartAnim;
            },
            SetValFunc = delegate (UnitActionCodeBlock codeBlock) {
                onStartAnim = codeBlock;
            },
        });
        list.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnAnimComplete),
            GetValFunc = delegate () {
                return onAfterAnim;
            },
            SetValFunc = delegate (UnitActionCodeBlock codeBlock) {
                onAfterAnim = codeBlock;
            },
        });

        return list;
    }

    public override string Save() {
        // The field order must match the string constructor. Unset blocks and the unset condition
        // are saved as empty strings, and UnitActionCodeBlock.Load turns an empty block field back
        // into null.
        string[] saveSplit = new string[] { (int)type + "",
            nameReadable,
            MyUtils.Save_Float(testConditionCooldownTimer, 1000f),
            MyUtils.Save_Float(actionCooldownTimer, 1000f),
            actionCodeBlock == null ? "" : actionCodeBlock.Save(),
            actionCondition == null ? "" : actionCondition.Save(),
            unitAnimType.Save(),
            MyUtils.Save_Float(frameRateMod, 1000f),
            "" + trigger,
            "" + logicPriority,

            onStartAnim == null ? "" : onStartAnim.Save(),
            onAfterAnim == null ? "" : onAfterAnim.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveSplit, "UNITACTION");
    }
}
