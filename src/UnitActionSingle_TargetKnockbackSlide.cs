/*
 * Knocks a target object away from the acting unit with a sliding motion and can run another code
 * block once the slide finishes. Execute reads the target, works out the direction from the unit
 * to it, and asks the target's knockback logic to slide to a point measured from the unit. The
 * completion callback then sets up and runs the chosen code block, with this block's variable
 * lookup attached. The return variable is written only when the knockback actually starts, and the
 * constructors and Save keep the five parameters in one shared order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UnitActionSingle_TargetKnockbackSlide : UnitActionCodeBlockSingle {
    public VariableParam params_targetObject;
    public VariableParam params_distance;
    public VariableParam params_speed;
    public VariableParam params_onKnockbackSlideComplete_codeBlock;
    public VariableParam return_knockedTarget;

    public UnitActionSingle_TargetKnockbackSlide() {
        type = Type.TargetKnockbackSlide;
        params_targetObject = new VariableParam {
            paramName = "Target Object",
            variableType = VariableObject.Type.V_Object,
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
        params_onKnockbackSlideComplete_codeBlock = new VariableParam {
            paramName = "OnKnockbackSlideComplete CodeBlock",
            variableType = VariableObject.Type.CodeBlock,
        };
        return_knockedTarget = new VariableParam {
            paramName = "Return: Knocked Target",
            variableType = VariableObject.Type.V_Object,
        };
    }

    /// <summary>
    /// Entries 1 to 5 follow Save's order: target, distance, speed, completion block, then the
    /// return slot.
    /// </summary>
    public UnitActionSingle_TargetKnockbackSlide(string save) {
        string[] splitString = MyUtils.LoadStringWithEndpoints(save, "CODEBLOCKSINGLE");
        type = (Type)int.Parse(splitString[0]);
        params_targetObject = VariableParam.Load(splitString[1]);
        params_distance = VariableParam.Load(splitString[2]);
        params_speed = VariableParam.Load(splitString[3]);
        params_onKnockbackSlideComplete_codeBlock = VariableParam.Load(splitString[4]);
        return_knockedTarget = VariableParam.Load(splitString[5]);
    }

    public override List<ParamInfo> GetParamInfoList() {
        List<ParamInfo> paramList = new List<ParamInfo>();
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.TargetObject),
            GetValFunc = () => params_targetObject.variableName,
            SetValFunc = (_s) => params_targetObject.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object },
        });
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Distance, params_distance, 0, 999f));
        paramList.Add(ParamInfo.CreateVariableParamInfo_Float(Localization.Key.Speed, params_speed, 0, 999f));
        // The completion block is chosen directly as a code block object stored in defaultValue,
        // with no variable name option.
        paramList.Add(new ParamInfo_CodeBlock {
            name = Localization.GetString(Localization.Key.OnKnockbackSlideComplete),
            GetValFunc = () => (UnitActionCodeBlock)params_onKnockbackSlideComplete_codeBlock.defaultValue,
            SetValFunc = (UnitActionCodeBlock codeBlock) => params_onKnockbackSlideComplete_codeBlock.defaultValue = codeBlock,
        });
        paramList.Add(new ParamInfo_VariableName {
            name = Localization.GetString(Localization.Key.Return, Localization.GetString(Localization.Key.KnockedTarget)),
            GetValFunc = () => return_knockedTarget.variableName,
            SetValFunc = (_s) => return_knockedTarget.variableName = _s,
            validVariableTypeArr = new VariableObject.Type[] { VariableObject.Type.V_Object },
        });
        return paramList;
    }

    public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        params_targetObject.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_distance.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_speed.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        params_onKnockbackSlideComplete_codeBlock.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
        return_knockedTarget.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
    }

    public override void Execute(V_Object unitObject, Func<string, VariableObject> GetVariableFunc) {
        // A null target ends Execute with nothing done, and the return variable is left as it was.
        V_Object actee = (V_Object)params_targetObject.GetValue(GetVariableFunc);
        if (actee != null) {
            // The vector points from the acting unit toward the target; if both share a position
            // the difference is zero and normalized gives zero, so the destination becomes the
            // unit's own position.
            Vector3 knockDir = (actee.GetPosition() - unitObject.GetPosition()).normalized;
            float distance = (float)params_distance.GetValue(GetVariableFunc);
            float speed = (float)params_speed.GetValue(GetVariableFunc);
            // The code block is read only when the slide completes, so it uses the parameter's
            // value at that moment. GetVariableFuncSecondary is set to this block's lookup before
            // Setup and Execute run.
            Action onKnockComplete = () => {
                UnitActionCodeBlock codeBlock = (UnitActionCodeBlock)params_onKnockbackSlideComplete_codeBlock.GetValue(GetVariableFunc);
                if (codeBlock != null) {
                    codeBlock.GetVariableFuncSecondary = GetVariableFunc;
                    codeBlock.Setup(unitObject);
                    codeBlock.Execute(unitObject);
                }
            };
            // The slide starts only when the target has a health system, is not dead and has
            // knockback logic; otherwise nothing is changed.
            if (actee != null && actee.GetLogic<V_HealthSystem>() != null && !actee.GetLogic<V_HealthSystem>().IsDead() && actee.GetLogic<V_IKnockback_Actee>() != null) {
                // The destination is measured from the acting unit, not from the target. With the
                // unit at (0,0,0), the target at (10,0,0) and a distance of 40, the destination is
                // (40,0,0), a 30-unit push. A target at (50,0,0) gets the same destination and is
                // pulled 10 back toward the unit.
                actee.GetLogic<V_IKnockback_Actee>().KnockbackSlide(unitObject.GetPosition() + knockDir * distance, speed, onKnockComplete);
                return_knockedTarget.SetValue(GetVariableFunc, actee);
            }
        }
    }

    public override string Save() {
        string[] saveArr = new string[] {
            ((int)type) + "",
            params_targetObject.Save(),
            params_distance.Save(),
            params_speed.Save(),
            params_onKnockbackSlideComplete_codeBlock.Save(),
            return_knockedTarget.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "CODEBLOCKSINGLE");
    }
}
