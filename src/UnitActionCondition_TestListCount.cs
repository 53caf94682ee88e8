/*
 * Defines a condition that compares the number of objects in a named V_Object_List variable
 * against an int, using a selectable compare type. The editor writes the list variable's name
 * straight into params_list.defaultValue, and RefreshLinks clears that name when it no longer
 * points at a list variable. GetCondition looks the list variable up once, then builds a closure
 * that reads the list and the compare value on each evaluation. Save and the string constructor
 * share one field order.
 */
using System.Collections.Generic;

public class UnitActionCondition_TestListCount : UnitActionCondition 
{
	public VariableParam params_compareType;
	public VariableParam params_list;
	public VariableParam params_value;
	
	public UnitActionCondition_TestListCount()
	{
		type = Type.TestListCount;

		params_list = new VariableParam {
			paramName = "List",
			variableType = VariableObject.Type.String
		};
		params_compareType = new VariableParam {
			paramName = "Compare Type",
			variableType = VariableObject.Type.Int,
			defaultValue = (int)VariableObject.CompareType.Number_Equals
		};
		params_value = new VariableParam {
			paramName = "Value",
			variableType = VariableObject.Type.Int,
			defaultValue = 0
		};
	}

	/// <summary>
	/// Load order is type, readable name, compare type, list, value, which matches Save rather than
	/// the order used in the parameterless constructor.
	/// </summary>
	public UnitActionCondition_TestListCount(string save)
	{
		string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, STR_CODECONDITIONSINGLE);

		type = (Type)int.Parse(saveSplit[0]);
		nameReadable = saveSplit[1];

		params_compareType = VariableParam.Load(saveSplit[2]);
		params_list = VariableParam.Load(saveSplit[3]);
		params_value = VariableParam.Load(saveSplit[4]);
	}

	public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList)
	{
		// Only the first variable with a matching name is checked, and the name is cleared if that
		// variable is not a V_Object_List or if no variable has the name.
		if(params_list.defaultValue != null)
		{
			bool found = false;
			foreach(VariableObject variable in variableList)
			{
				if(variable.name == (string)params_list.defaultValue)
				{
					if (variable.type != VariableObject.Type.V_Object_List)
					{
						params_list.defaultValue = null;
					}
					found = true;
					break;
				}
			}
			
			if (!found)
			{
				params_list.defaultValue = null;
			}
		}
		
		params_value.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
	}

	public override List<ParamInfo> GetParamInfoList()
	{
		List<ParamInfo> paramInfoList = new List<ParamInfo>();
		
		paramInfoList.Add(new ParamInfo_VariableName {
			name = Localization.GetString(Localization.Key.Variable),
			GetValFunc = () => {
				return (string)params_list.defaultValue;
			},
			SetValFunc = (string _s) => {
				params_list.defaultValue = _s;
			},
			validVariableTypeArr = new VariableObject.Type[] {
				VariableObject.Type.V_Object_List
			}
		});
		
		// Only compare types valid for ints are offered, since the list count is an int.
		VariableObject.CompareType[] validCompareTypes = VariableObject.GetValidCompareTypeArr(VariableObject.Type.Int);
		List<int> validCompareTypesInt = new List<int>();
		foreach(VariableObject.CompareType compareType in validCompareTypes)
		{
			validCompareTypesInt.Add((int)compareType);
		}
		paramInfoList.Add(new ParamInfo_Enum {
			name = Localization.GetString(Localization.Key.CompareType),
			GetValFunc = () => {
				return (VariableObject.CompareType)(int)params_compareType.defaultValue;
			},
			SetValFunc = (obj) => {
				params_compareType.defaultValue = (int)obj;
			},
			enumType = typeof(VariableObject.CompareType),
			validEnumTypes = validCompareTypesInt.ToArray(),
			GetEnumString = (int enumInt) => {
				return VariableObject.GetCompareTypeString((VariableObject.CompareType)enumInt);
			}
		});

		// This literal value editor is limited to -99999 through 99999 and is paired below with an
		// Int variable picker in a ParamInfo_VarVal.
		ParamInfo paramInfoValue = new ParamInfo_Int {
			name = Localization.GetString(Localization.Key.Value),
			minValue = -99999,
			maxValue = 99999,
			GetValFunc = () => {
				return (int)params_value.defaultValue;
			},
			SetValFunc = (int _i) => {
				params_value.defaultValue = _i;
			}
		};

		paramInfoList.Add(new ParamInfo_VarVal {
			paramInfoVar = new ParamInfo_VariableName {
				name = Localization.GetString(Localization.Key.Value),
				GetValFunc = () => {
					return params_value.variableName;
				},
				SetValFunc = (string _s) => {
					params_value.variableName = _s;
				},
				validVariableTypeArr = new VariableObject.Type[] {
					VariableObject.Type.Int
				}
			},
			paramInfoVal = paramInfoValue
		});

		return paramInfoList;
	}


	public override V_ICondition GetCondition(V_Object unitObject)
	{
		// The list variable and compare type are fixed when the condition is built, and a name
		// with no variable gives an always-false condition.
		string variableName = (string)params_list.GetValue(GetVariable);
		VariableObject varObject = GetVariable(variableName);
		if (varObject != null)
		{
			VariableObject.CompareType compareType = (VariableObject.CompareType)(int)params_compareType.defaultValue;
			return new V_Condition(() => {
				int value = (int)params_value.GetValue(GetVariable);
				// The variable's value is cast to List<V_Object> on each evaluation. For example,
				// a list holding 3 objects with value 3 passes 3 and 3 to Compare with the stored
				// compare type.
				List<V_Object> list = (List<V_Object>)varObject.GetVal();
				return VariableObject.Compare(compareType, list.Count, value);
			});
		}
		else {
			return V_Condition.GetAlwaysFalse();
		}
	}

	public override string Save()
	{
		string[] saveArr = { "" + (int)type, nameReadable, params_compareType.Save(), params_list.Save(), params_value.Save() };
		return MyUtils.SaveStringWithEndpoints(saveArr, STR_CODECONDITIONSINGLE);
	}
}
