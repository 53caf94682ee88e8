/*
 * Binds a named parameter either to a variable, looked up by variableName through a function the
 * caller supplies, or to a literal defaultValue. Reads and writes go to the variable when the
 * lookup returns one and fall back to defaultValue otherwise. Save writes four fields, which the
 * string constructor reads back in order. RefreshLinks swaps loaded code blocks and conditions for
 * the live instances in the given lists and clears variable names that no longer match a variable.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class VariableParam {
    public string paramName;
    public VariableObject.Type variableType;
    public string variableName;

    public object defaultValue;
    
    public VariableParam() { }
    public VariableParam(string save) {
        string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "VARIABLEPARAM");
        this.paramName = saveArr[0];
        this.variableType = (VariableObject.Type) int.Parse(saveArr[1]);
        // An empty saved name means no variable binding and becomes null again, mirroring how Save
        // writes null as an empty string.
        this.variableName = saveArr[2] == "" ? null : saveArr[2];
        this.defaultValue = VariableObject.LoadValue(variableType, saveArr[3]);
    }

    public VariableObject GetVariableObject(Func<string, VariableObject> GetVariableFunc) {
        VariableObject variableObject = GetVariableFunc(variableName);
        return variableObject;
    }

    public object GetValue(Func<string, VariableObject> GetVariableFunc) {
        VariableObject variableObject = GetVariableFunc(variableName);
        if (variableObject != null) {
            return variableObject.GetVal();
        } else {
            // Not found maybe a specific value variable
            return defaultValue;
        }
    }

    public void SetValue(Func<string, VariableObject> GetVariableFunc, object val) {
        // With no lookup function, the literal default is the only storage.
        if (GetVariableFunc == null) {
            // No variable defined
            defaultValue = val;
            return;
        }
        VariableObject variableObject = GetVariableFunc(variableName);
        if (variableObject != null) {
            variableObject.SetVal(val);
        } else {
            // Not found maybe a specific value variable
            defaultValue = val;
            return;
        }
    }

    /// <summary>
    /// A single V_Object is wrapped in a new one-element list. A stored list is returned as the
    /// same instance, so changes to it reach the variable. Any other value gives null.
    /// </summary>
    public List<V_Object> GetObjectList(Func<string,VariableObject> GetVariableFunc) {
        object objectList = GetValue(GetVariableFunc);
        if (objectList != null) {
            List<V_Object> vObjectList = null;
            if (objectList is V_Object) {
                List<V_Object> _vObjectList = new List<V_Object>();
                _vObjectList.Add( (V_Object)objectList );
                vObjectList = _vObjectList;
            }
            if (objectList is List<V_Object>) {
                vObjectList = (List<V_Object>)objectList;
            }
            return vObjectList;
        }
        return null;
    }

    /// <summary>
    /// Code block and condition defaults loaded from a save are separate objects. Each is replaced
    /// by the entry in the given lists with the same nameReadable and refreshed recursively, or set
    /// to null when no entry matches.
    /// </summary>
    public void RefreshLinks(List<UnitAction> actionList, List<VariableObject> variableList, List<UnitActionCodeBlock> codeBlockList, List<UnitActionCondition> conditionList) {
        // Code Block
        switch (variableType) {
            default:
                break;
            case VariableObject.Type.CodeBlock:
                if (defaultValue != null) {
                    bool foundBlock = false;
                    UnitActionCodeBlock codeBlock = (UnitActionCodeBlock) defaultValue;
                    foreach (UnitActionCodeBlock refreshCodeBlock in codeBlockList) {
                        if (refreshCodeBlock.nameReadable == codeBlock.nameReadable) {
                            defaultValue = refreshCodeBlock;
                            ((UnitActionCodeBlock)defaultValue).RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                            foundBlock = true;
                            break;
                        }
                    }
                    if (!foundBlock) {
                        defaultValue = null;
                    }
                }
                break;
            case VariableObject.Type.Condition:
                if (defaultValue != null) {
                    bool foundCondition = false;
                    UnitActionCondition condition = (UnitActionCondition) defaultValue;
                    foreach (UnitActionCondition refreshCondition in conditionList) {
                        if (refreshCondition.nameReadable == condition.nameReadable) {
                            defaultValue = refreshCondition;
                            ((UnitActionCondition)defaultValue).RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                            foundCondition = true;
                            break;
                        }
                    }
                    if (!foundCondition) {
                        defaultValue = null;
                    }
                }
                break;
            case VariableObject.Type.Condition_List:
                if (defaultValue != null) {
                    List<UnitActionCondition> conditionListDefault = (List<UnitActionCondition>)defaultValue;
                    for (int i = 0; i < conditionListDefault.Count; i++) {
                        bool foundCondition = false;
                        foreach (UnitActionCondition refreshCondition in conditionList) {
                            if (refreshCondition.nameReadable == conditionListDefault[i].nameReadable) {
                                conditionListDefault[i] = refreshCondition;
                                conditionListDefault[i].RefreshLinks(actionList, variableList, codeBlockList, conditionList);
                                foundCondition = true;
                                break;
                            }
                        }
                        if (!foundCondition) {
                            // Removing shifts later items down, so i steps back to check the item
                            // that moved into slot i. With [A, B] and A missing, B is checked next
                            // at index 0.
                            conditionListDefault.RemoveAt(i);
                            i--;
                        }
                    }
                }
                break;
        }

        // Variable Objects Refresh
        switch (variableType) {
            // The bound name is kept only if a variable of that name exists with exactly this
            // type. Otherwise it is cleared, and GetValue then falls back to defaultValue.
            default:
                if (variableName != null && variableName != "") {
                    bool foundVariable = false;
                    foreach (VariableObject refreshVariable in variableList) {
                        if (refreshVariable.name == variableName) {
                            if (refreshVariable.type != variableType) {
                                variableName = null; // Incorrect type
                            }
                            foundVariable = true;
                            break;
                        }
                    }
                    if (!foundVariable) {
                        variableName = null;
                    }
                }
                break;
            // A single-or-list parameter accepts a variable of type V_Object or V_Object_List.
            case VariableObject.Type.V_Object_SingleOrList:
                if (variableName != null && variableName != "") {
                    bool foundVariable = false;
                    foreach (VariableObject refreshVariable in variableList) {
                        if (refreshVariable.name == variableName) {
                            if (refreshVariable.type != VariableObject.Type.V_Object && refreshVariable.type != VariableObject.Type.V_Object_List) {
                                variableName = null; // Incorrect type
                            }
                            foundVariable = true;
                            break;
                        }
                    }
                    if (!foundVariable) {
                        variableName = null;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Builds a parameter with no variable bound, so its save string carries an empty name.
    /// </summary>
    public static string GetDefaultSaveString(string paramName, VariableObject.Type variableType, object defaultValue = null) {
        VariableParam variableParam = new VariableParam {
            paramName = paramName,
            variableType = variableType,
            defaultValue = defaultValue,
        };
        return variableParam.Save();
    }
    public string Save() {
        string[] saveArr = {
            paramName,
            "" + (int) variableType,
            "" + (variableName == null ? "" : variableName),
            VariableObject.SaveValue(variableType, defaultValue),
        };
        return MyUtils.SaveStringWithEndpoints(saveArr, "VARIABLEPARAM");
    }

    public static VariableParam Load(string save) {
        return new VariableParam(save);
    }
}
