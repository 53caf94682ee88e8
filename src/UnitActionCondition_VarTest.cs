/*
 * Defines a condition that compares a named variable against a value, using a selectable compare
 * type. params_variableType drives the other parameters: SetValueType keeps params_value's type,
 * its default and the compare type in step with it, and GetParamInfoList builds its pickers and
 * compare choices from it. RefreshLinks drops the chosen variable name once it no longer names a
 * variable of params_value's type. GetCondition binds the variable and compare type once and reads
 * the value on each evaluation.
 */
using System.Collections.Generic;

public class UnitActionCondition_VarTest : UnitActionCondition 
{
	public VariableParam params_variableType;
	public VariableParam params_compareType;

	public VariableParam params_variable;
	public VariableParam params_value;

	public UnitActionCondition_VarTest()
	{
		type = Type.VarTest;

		params_variable = new VariableParam {
			paramName = "Variable",
			variableType = VariableObject.Type.String
		};
		params_variableType = new VariableParam {
			paramName = "Variable Type",
			variableType = VariableObject.Type.Int,
			defaultValue = (int)VariableObject.Type.Int
		};
		params_compareType = new VariableParam {
			paramName = "Compare Type",
			variableType = VariableObject.Type.Int,
			defaultValue = (int)VariableObject.CompareType.Number_Equals
		};
		// The default comes from the variable type set just above, Int, which matches what
		// SetValueType(Int) would produce.
		params_value = new VariableParam {
			paramName = "Value",
			variableType = VariableObject.Type.Int,
			defaultValue = VariableObject.GetDefaultValue((VariableObject.Type)(int)params_variableType.defaultValue)
		};
	}

	/// <summary>
	/// Load order is type, readable name, variable type, compare type, variable, value, as written
	/// by Save.
	/// </summary>
	public UnitActionCondition_VarTest(string save)
	{
		string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, STR_CODECONDITIONSINGLE);

		type = (Type)int.Parse(saveSplit[0]);
		nameReadable = saveSplit[1];

		params_variableType = VariableParam.Load(saveSplit[2]);
		params_compareType = VariableParam.Load(saveSplit[3]);

		params_variable = VariableParam.Load(saveSplit[4]);
		params_value = VariableParam.Load(saveSplit[5]);
	}

	public override void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList)
	{
		if(params_variable.defaultValue != null)
		{
			bool found = false;
			foreach(VariableObject variable in variableList)
			{
				if(variable.name == (string)params_variable.defaultValue)
				{
					// The name is tested against params_value.variableType, which SetValueType
					// keeps equal to the chosen variable type, and it is also cleared when no
					// variable carries it.
					if (variable.type != params_value.variableType)
					{
						params_variable.defaultValue = null;
					}
					found = true;
					break;
				}
			}
			
			if (!found)
			{
				params_variable.defaultValue = null;
			}
		}
		
		params_value.RefreshLinks(actionList, variableList, codeBlockList, conditionList);
	}

	public override List<ParamInfo> GetParamInfoList()
	{
		List<ParamInfo> paramInfoList = new List<ParamInfo>();
		
		// Only Int is offered as a variable type, and choosing it goes through SetValueType, which
		// resets the other parameters.
		paramInfoList.Add(new ParamInfo_Enum {
			name = Localization.GetString(Localization.Key.VariableType),
			GetValFunc = () => {
				return (VariableObject.Type)(int)params_variableType.defaultValue;
			},
			SetValFunc = (varObjType) => {
				SetValueType((VariableObject.Type)(int)varObjType);
			},
			enumType = typeof(VariableObject.Type),
			validEnumTypes = new int[] {
				(int)VariableObject.Type.Int
			},
			GetEnumString = VariableObject.GetTypeString
		});

		// The allowed types here and in the compare and value editors are read from
		// params_variableType when this list is built, so they only follow a type change once
		// GetParamInfoList is called again.
		paramInfoList.Add(new ParamInfo_VariableName {
			name = Localization.GetString(Localization.Key.Variable),
			GetValFunc = () => {
				return (string)params_variable.defaultValue;
			},
			SetValFunc = (string _s) => {
				params_variable.defaultValue = _s;
			},
			validVariableTypeArr = new VariableObject.Type[] {
				(VariableObject.Type)(int)params_variableType.defaultValue
			}
		});
		
		VariableObject.CompareType[] validCompareTypes = VariableObject.GetValidCompareTypeArr((VariableObject.Type)(int)params_variableType.defaultValue);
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

		ParamInfo paramInfoValue;
		// Every type falls to the default branch, so the literal value is always edited as an int
		// between -99999 and 99999.
		switch((VariableObject.Type)(int)params_variableType.defaultValue)
		{
		default:
			paramInfoValue = new ParamInfo_Int {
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
			break;
		}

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
					(VariableObject.Type)(int)params_variableType.defaultValue
				}
			},
			paramInfoVal = paramInfoValue
		});

		return paramInfoList;
	}

	public void SetValueType(VariableObject.Type variableType)
	{
		// The chosen variable is cleared because it may not have the new type.
		params_variable.defaultValue = null;
		
		params_variableType.defaultValue = (int)variableType;
		params_value.variableType = variableType;
		// Any linked value variable and the old literal are dropped, since they belong to the
		// previous type.
		params_value.variableName = null;
		params_value.defaultValue = VariableObject.GetDefaultValue(params_value.variableType);
		VariableObject.CompareType[] compareTypeArr = VariableObject.GetValidCompareTypeArr((VariableObject.Type)(int)params_variableType.defaultValue);
		// The first valid compare type for the new type is taken, so GetValidCompareTypeArr must
		// return at least one entry.
		params_compareType.defaultValue = (int)compareTypeArr[0];
	}

	public override V_ICondition GetCondition(V_Object unitObject)
	{
		// A name with no variable yields an always-false condition instead of a closure.
		string variableName = (string)params_variable.GetValue(GetVariable);
		VariableObject varObject = GetVariable(variableName);
		if (varObject != null)
		{
			VariableObject.CompareType compareType = (VariableObject.CompareType)(int)params_compareType.defaultValue;
			return new V_Condition(() => {
				// The value is resolved on each evaluation and handed as an object to the
				// variable's own Compare, together with the compare type fixed at build time.
				object value = params_value.GetValue(GetVariable);
				return varObject.Compare(compareType, value);
			});
		}
		else {
			return V_Condition.GetAlwaysFalse();
		}
	}

	public override string Save()
	{
		string[] saveArr = { "" + (int)type, nameReadable, params_variableType.Save(), params_compareType.Save(), params_variable.Save(), params_value.Save() };
		return MyUtils.SaveStringWithEndpoints(saveArr, STR_CODECONDITIONSINGLE);
	}
}
