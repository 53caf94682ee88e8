/*
 * Runs a chosen code block on a unit repeatedly, spaced by a timer. The template keeps the timer
 * and a block reference. AddAction clones the block for the unit, wraps its Execute in a delegate,
 * and adds a V_ObjectLogic_ActionPeriodic driven by a cooldown built from the timer. RefreshLinks
 * rebinds the block by readable name, and Save and the string constructor share a four-field
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/*
 * Create an action that will perform a CodeBlock at regular intervals
 * */
public class UnitAction_ActionPeriodic : UnitAction {

    public float periodicTimer;
    public UnitActionCodeBlock actionCodeBlock;

    public UnitAction_ActionPeriodic() {
        type = Type.ActionPeriodic;
    }

    public UnitAction_ActionPeriodic(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");
        type = (Type)Int32.Parse(saveSplit[0]);
        nameReadable = saveSplit[1];
        // Uses the same 1000f argument as the Save_Float call in Save; the two must stay in step.
        periodicTimer = MyUtils.Load_Float(saveSplit[2], 1000f);
        actionCodeBlock = UnitActionCodeBlock.Load(saveSplit[3]);
    }

    public override void SetupDefaultValues() {
        periodicTimer = 1f;
        actionCodeBlock = null;
    }

    public override bool IsValid(out string message) {
        if (actionCodeBlock == null) { message = "Must have Code Block!"; return false; }

        message = string.Empty;
        return true;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        if (actionCodeBlock != null) {
            bool found = false;
            foreach (UnitActionCodeBlock item in codeBlockList) {
                // The first block with the same readable name wins. If none matches, the reference
                // is cleared and AddAction will then do nothing.
                if (item.nameReadable == actionCodeBlock.nameReadable) {
                    actionCodeBlock = item;
                    actionCodeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    found = true;
                    break;
                }
            }
            if (found == false) actionCodeBlock = null;
        }
    }

    public override void AddAction(V_Object unitObject) {
        if (actionCodeBlock == null) return;

        // Cloning gives this unit a private copy, so later edits to the template do not reach the
        // copy already running on this unit.
        UnitActionCodeBlock clonedActionCodeBlock = actionCodeBlock.Clone();
        Action action = delegate () {
            clonedActionCodeBlock.Execute(unitObject);
        };

        // periodicTimer is read now into the cooldown, so editing it afterwards affects only later
        // AddAction calls.
        unitObject.AddActiveLogic(new V_ObjectLogic_ActionPeriodic(
            unitObject,
            new V_ICooldown_Class(periodicTimer, true),
            action)
        );

        // Running Setup after the logic is added binds the copy to the unit's variable container,
        // which its variable lookups fall back to.
        clonedActionCodeBlock.Setup(unitObject);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> list = new List<ParamInfo>();

        // The editor allows timer values from 0 to 999.
        list.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.Timer),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = delegate () {
                return periodicTimer;
            },
            SetValFunc = delegate (float _f) {
                periodicTimer = _f;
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

        return list;
    }

    public override string Save() {
        string[] saveSplit = new string[]{ (int)type + "",
            nameReadable,
            MyUtils.Save_Float(periodicTimer, 1000f),
            actionCodeBlock == null ? "" : actionCodeBlock.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveSplit, "UNITACTION");
    }
}
