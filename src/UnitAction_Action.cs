/*
 * Defines a unit action that, once attached to a unit, checks a chosen condition and runs a chosen
 * code block when the condition holds, with a separate cooldown for each. The editor configures it
 * through the entries from GetParamInfoList. RefreshLinks swaps the loaded condition and code
 * block for the shared instances that have the same names. AddAction clones both for each unit and
 * registers a V_ObjectLogic_Action on that unit. Save and the string constructor read and write
 * the same six fields in the same order.
 */
using System; 
using System.Collections.Generic;

/// <summary>
/// Action Unit Action
/// </summary>
public class UnitAction_Action : UnitAction {
    /// <summary>
    /// The condition and the code block are both required. IsValid fails, and AddAction returns
    /// without adding anything, while either one is null.
    /// </summary>
    public UnitActionCondition actionCondition;
    /// <summary>
    /// Passed as the cooldown for the condition test. SetupDefaultValues sets it to 0.2.
    /// </summary>
    public float testConditionCooldownTimer;
    public float actionCooldownTimer;
    public UnitActionCodeBlock actionCodeBlock;

    public UnitAction_Action() {
        type = Type.Action;
    }

    /// <summary>
    /// Reads fields by fixed index in the order Save writes them: 0 type, 1 name, 2 and 3 the two
    /// timers, 4 code block, 5 condition. The 1000f argument must match the one Save passes.
    /// </summary>
    public UnitAction_Action(string save) {
        string[] saveArray = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");
        type = (Type)int.Parse(saveArray[0]);

        nameReadable = saveArray[1];
        testConditionCooldownTimer = MyUtils.Load_Float(saveArray[2], 1000f);
        actionCooldownTimer = MyUtils.Load_Float(saveArray[3], 1000f);
        actionCodeBlock = UnitActionCodeBlock.Load(saveArray[4]);
        actionCondition = UnitActionCondition.Load(saveArray[5]);
    }

    public override void SetupDefaultValues() {
        actionCondition = null;
        actionCodeBlock = null;
        testConditionCooldownTimer = 0.2f;
        actionCooldownTimer = 1f;
    }

    public override bool IsValid(out string message) {
        if(actionCondition == null) {
            message = "Must have Condition!";
            return false;
        } else if(actionCodeBlock == null) {
            message = "Must have Code Block!";
            return false;
        } else {
            message = string.Empty;
            return true;
        }
    }

    /// <summary>
    /// After loading, the fields hold their own copies, and this step points them at the entries in
    /// the supplied lists by matching nameReadable. The first match wins, and the linked entry is
    /// then refreshed in turn. A name with no match clears the field, which makes IsValid fail.
    /// </summary>
    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        if(actionCodeBlock != null) {
            bool foundCodeBlock = false;
            foreach(UnitActionCodeBlock codeBlock in codeBlockList) {
                if(codeBlock.nameReadable == actionCodeBlock.nameReadable) {
                    actionCodeBlock = codeBlock;
                    actionCodeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCodeBlock = true;
                    break;
                }
            }
            if(!foundCodeBlock) actionCodeBlock = null;
        }
            
        if(actionCondition != null) {
            bool foundCondition = false;
            foreach(UnitActionCondition condition in conditionList) {
                if(condition.nameReadable == actionCondition.nameReadable) {
                    actionCondition = condition;
                    actionCondition.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                    foundCondition = true;
                    break;
                }
            }
            if(!foundCondition) actionCondition = null;
        }
    }
    
    /// <summary>
    /// Each unit gets its own clones, so whatever Setup does to them is not shared between units.
    /// The condition clone is set up before its V_ICondition is taken from it.
    /// </summary>
    public override void AddAction(V_Object unitObject) {
        if(actionCondition == null) return;
        if(actionCodeBlock == null) return;

        UnitActionCondition cloned_actionCondition = actionCondition.Clone();
        cloned_actionCondition.Setup(unitObject);
        UnitActionCodeBlock clonedActionCodeBlock = actionCodeBlock.Clone();

        // The delegate captures the clone rather than the field, so a later change to
        // actionCodeBlock does not affect units that were already set up.
        Action actionDelegate = () => {
            clonedActionCodeBlock.Execute(unitObject);
        };
        
        unitObject.AddActiveLogic(
            new V_ObjectLogic_Action(
                unitObject,
                cloned_actionCondition.GetCondition(unitObject),
                new V_ICooldown_Class(testConditionCooldownTimer, true),
                new V_ICooldown_Class(actionCooldownTimer, true),
                actionDelegate
            )
        );

        // The code block clone is set up only after the logic has been registered on the unit.
        clonedActionCodeBlock.Setup(unitObject);
    }

    /// <summary>
    /// Each entry's getter and setter close over this instance, so editing a parameter writes
    /// straight into these fields. Both timers are limited to the range 0–999.
    /// </summary>
    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.TestConditionTimer),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return testConditionCooldownTimer; },
            SetValFunc = (float _f) => { testConditionCooldownTimer = _f; }
        } );
        paramList.Add(new ParamInfo_Float {
            name = Localization.GetString(Localization.Key.CooldownTimer),
            minValue = 0f,
            maxValue = 999f,
            GetValFunc = () => { return actionCooldownTimer; },
            SetValFunc = (float _f) => { actionCooldownTimer = _f; }
        } );
        paramList.Add(new ParamInfo_Condition {
            name = Localization.GetString(Localization.Key.Condition),
            GetValFunc = () => { return actionCondition; },
            SetValFunc = (UnitActionCondition condition) => { actionCondition = condition; }
        } );
        paramList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.CodeBlock),
            GetValFunc = () => { return actionCodeBlock; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { actionCodeBlock = codeBlock; }
        } );
        return paramList;
    }
    
    /// <summary>
    /// A missing code block or condition is written as an empty string. This keeps the array at six
    /// entries for the index-based constructor.
    /// </summary>
    public override string Save() {
        string[] saveArray = new string[] {
            ((int)type).ToString(),
            nameReadable,
            MyUtils.Save_Float(testConditionCooldownTimer, 1000f),
            MyUtils.Save_Float(actionCooldownTimer, 1000f),
            (actionCodeBlock == null) ? string.Empty : actionCodeBlock.Save(),
            (actionCondition == null) ? string.Empty : actionCondition.Save()
        };
        return MyUtils.SaveStringWithEndpoints(saveArray, "UNITACTION");
    }
    
}
