/*
 * Defines a unit action condition that is true when V_ObjectFunc_Targeting.HasClearLineOfSight
 * reports a clear line between two positions. Both positions are VariableParams that default to
 * Vector3.zero, and the editor shows them as start and end positions. The parameterless
 * constructor builds a new condition and the string constructor restores one written by Save, so
 * the two must keep the same field order.
 */
using System.Collections.Generic;

public class UnitActionCondition_TestLineOfSight : UnitActionCondition 
{
	public VariableParam params_from;
	public VariableParam params_to;
	
	public UnitActionCondition_TestLineOfSight()
	{
		type = Type.TestLineOfSight;

		params_from = new VariableParam {
			paramName = "From",
			variableType = VariableObject.Type.Position,
			defaultValue = UnityEngine.Vector3.zero
		};
		params_to = new VariableParam {
			paramName = "To",
			variableType = VariableObject.Type.Position,
			defaultValue = UnityEngine.Vector3.zero
		};
	}

	/// <summary>
	/// Fields are read by index in the order Save writes them: type, readable name, from, to.
	/// </summary>
	public UnitActionCondition_TestLineOfSight(string save)
	{
		string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, STR_CODECONDITIONSINGLE);

		type = (Type)int.Parse(saveSplit[0]);
		nameReadable = saveSplit[1];

		params_from = VariableParam.Load(saveSplit[2]);
		params_to = VariableParam.Load(saveSplit[3]);
	}

	public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList)
	{
		params_from.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
		params_to.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
	}

	public override List<ParamInfo> GetParamInfoList()
	{
		List<ParamInfo> paramInfoList = new List<ParamInfo>();
		paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.StartPosition, params_from));
		paramInfoList.Add(ParamInfo.CreateVariableParamInfo_Position(Localization.Key.EndPosition, params_to));
		return paramInfoList;
	}

	public override V_ICondition GetCondition(V_Object unitObject)
	{
		return new V_Condition(() => {
			// Both positions are resolved inside the lambda, so each evaluation reads their
			// current values rather than the values at GetCondition time.
			UnityEngine.Vector3 from = (UnityEngine.Vector3)params_from.GetValue(GetVariable);
			UnityEngine.Vector3 to = (UnityEngine.Vector3)params_to.GetValue(GetVariable);

			return V_ObjectFunc_Targeting.HasClearLineOfSight(from, to);
		});
	}

	public override string Save()
	{
		string[] saveArr = { "" + (int)type, nameReadable, params_from.Save(), params_to.Save() };
		return MyUtils.SaveStringWithEndpoints(saveArr, STR_CODECONDITIONSINGLE);
	}
}
