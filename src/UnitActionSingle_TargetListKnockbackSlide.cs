/*
 * Knocks back every living target in a list that has knockback logic, pushing each one away from
 * the acting unit. When the last target's slide completes, it runs an optional code block. Execute
 * first filters the list, then for each remaining target computes a direction from the unit to
 * that target and asks the target's knockback logic to slide it; only the final filtered target
 * receives the completion callback. GetParamInfoList builds its editor entries by hand, pairing
 * variable-name and fixed-value pickers for distance and speed. Save and the string constructor
 * share one five-slot order.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

// TargetListKnockbackSlide codeBlockSingle
// expects that V_Objects in the targetObjectList have the V_KnockbackActee logic
// params: targetObjectList, distance, speed, onKnockbackSlideComplete codeBlock
// return: ---
public class UnitActionSingle_TargetListKnockbackSlide : UnitActionCodeBlockSingle {

    public VariableParam params_targetObjectList;
    public VariableParam params_distance;
    public VariableParam params_speed;
    public VariableParam params_onKnockbackSlideComplete_codeBlock;

    public UnitActionSingle_TargetListKnockbackSlide() {
        type = Type.TargetListKnockbackSlide;
        // The target list has no default and must come from a variable of list type.
        params_targetObjectList                     = new VariableParam() { paramName = "Target Object List", variableType = VariableObject.Type.V_Object_List };
        params_distance                             = new VariableParam() { paramName = "Distance", variableType = VariableObject.Type.Float, defaultValue = 40f };
        params_speed                                = new VariableParam() { paramName = "Speed", variableType = VariableObject.Type.Float, defaultValue = 10f };
        params_onKnockbackSlideComplete_codeBlock   = new VariableParam() { paramName = "OnKnockbackSlideComplete CodeBlock", variableType = VariableObject.Type.CodeBlock };
    }

    public UnitActionSingle_TargetListKnockbackSlide(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(saveArr[0]);
        params_targetObjectList = VariableParam.Load(saveArr[1]);
        params_distance = VariableParam.Load(saveArr[2]);
        params_speed = VariableParam.Load(saveArr[3]);
        params_onKnockbackSlideComplete_codeBlock = VariableParam.Load(saveArr[4]);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramInfoList = new List<ParamInfo>();

        // The target list can be chosen only by variable name, limited to V_Object_List variables.
        paramInfoList.Add(new ParamInfo_VariableName() {
            name = Localization.GetString(Localization.Key.TargetObjectList),
            GetValFunc = () => { return params_targetObjectList.variableName; },
            SetValFunc = (string _s) => { params_targetObjectList.variableName = _s; },
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object_List },
        });
        // Distance and speed each get a paired entry: a variable-name picker limited to Float
        // variables, plus a fixed value from 0 to 999 stored in defaultValue. Here 0 is allowed,
        // while the slide blocks use 1 and 0.1 as minimums.
        paramInfoList.Add(new ParamInfo_VarVal() {
            paramInfoVar = new ParamInfo_VariableName() {
                name = Localization.GetString(Localization.Key.Distance),
                GetValFunc = () => { return params_distance.variableName; },
                SetValFunc = (string _s) => { params_distance.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.Float },
            },
            paramInfoVal = new ParamInfo_Float {
                name = Localization.GetString(Localization.Key.Distance),
                minValue = 0f,
                maxValue = 999f,
                GetValFunc = () => { return (float)params_distance.defaultValue; },
                SetValFunc = (float _f) => { params_distance.defaultValue = _f; },
            },
        });
        paramInfoList.Add(new ParamInfo_VarVal() {
            paramInfoVar = new ParamInfo_VariableName() {
                name = Localization.GetString(Localization.Key.Speed),
                GetValFunc = () => { return params_speed.variableName; },
                SetValFunc = (string _s) => { params_speed.variableName = _s; },
                validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.Float },
            },
            paramInfoVal = new ParamInfo_Float {
                name = Localization.GetString(Localization.Key.Speed),
                minValue = 0f,
                maxValue = 999f,
                GetValFunc = () => { return (float)params_speed.defaultValue; },
                SetValFunc = (float _f) => { params_speed.defaultValue = _f; },
            },
        });
        // The completion block is stored directly as the default value, not through a variable
        // name.
        paramInfoList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnKnockbackSlideComplete),
            GetValFunc = () => { return (UnitActionCodeBlock)params_onKnockbackSlideComplete_codeBlock.defaultValue; },
            SetValFunc = (UnitActionCodeBlock codeBlock) => { params_onKnockbackSlideComplete_codeBlock.defaultValue = codeBlock; }
        });

        return paramInfoList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObjectList.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onKnockbackSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // A null list skips everything, including the completion block.
        List<V_Object> targetObjectList = (List<V_Object>)params_targetObjectList.GetValue(GetVariableFunc);
        // Only run if targetObjectList is not null

        if (targetObjectList != null) {
            // Fill this list with only Objects that are valid targets (not dead, has V_KnockbackActee logic)
            List<V_Object> validTargetsList = new List<V_Object>();
            // Filtering first tells the loop below which target is last. Null entries, dead
            // entries and entries lacking a health system or knockback logic are dropped, so none
            // of them can be the one that carries the callback.
            foreach (V_Object targetObject in targetObjectList) {
                if (targetObject != null && targetObject.GetLogic<V_HealthSystem>() != null && !targetObject.GetLogic<V_HealthSystem>().IsDead() && targetObject.GetLogic<V_IKnockback_Actee>() != null) {
                    validTargetsList.Add(targetObject);
                }
            }

            // Loop through all valid targets
            for (int i=0; i<validTargetsList.Count; i++) {
                V_Object targetObject = validTargetsList[i];

                // The direction points from the acting unit to the target. If both stand on the
                // same point, the normalized vector is zero.
                Vector3 dir = (targetObject.GetPosition() - unitObject.GetPosition()).normalized;
                // Distance and speed are resolved again through the variable lookup on every
                // iteration.
                float distance = (float)params_distance.GetValue(GetVariableFunc);
                float speed = (float)params_speed.GetValue(GetVariableFunc);

                // Apply knockback for current object
                if (i == validTargetsList.Count - 1) {
                    // This is the last object, pass in callback for when knockbackSlide is complete
                    Action onKnockbackSlideCompleteCallback = () => {
                        // This is resolved when the last target's knockback completes, not when
                        // Execute runs. If the filtered list is empty, no callback is ever created
                        // and the block never runs.
                        UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_onKnockbackSlideComplete_codeBlock.GetValue(GetVariableFunc);
                        if (codeBlock != null) {
                            codeBlock.GetVariableFuncSecondary = GetVariableFunc;
                            codeBlock.Setup(unitObject);
                            codeBlock.Execute(unitObject);
                        }
                    };
                    // The destination is measured from the acting unit, not from the target. With
                    // the unit at (0, 0), the target at (10, 0) and distance 40, dir is (1, 0) and
                    // the destination is (40, 0), so the target travels 30 units. The completion
                    // block follows this target's slide alone.
                    targetObject.GetLogic<V_IKnockback_Actee>().KnockbackSlide(unitObject.GetPosition() + dir * distance, speed, onKnockbackSlideCompleteCallback);
                } else {
                    // This is not the last object, do not pass in callback yet
                    targetObject.GetLogic<V_IKnockback_Actee>().KnockbackSlide(unitObject.GetPosition() + dir * distance, speed, null);
                }
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[5];
        saveArr[0] = "" + (int)type;
        saveArr[1] = params_targetObjectList.Save();
        saveArr[2] = params_distance.Save();
        saveArr[3] = params_speed.Save();
        saveArr[4] = params_onKnockbackSlideComplete_codeBlock.Save();

        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
