using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named set of variables, such as a unit's variables or a code block's locals.
/// </summary>
public class VariableObjectContainer {

    public List<VariableObject> variableList;

    public VariableObjectContainer() {
        variableList = new List<VariableObject>();
    }

    /// <summary>
    /// The variables every unit has, which the unit variables logic keeps up to date.
    /// </summary>
    public void SetupDefaultUnitVariables() {
        AddVariable(new VariableObject("thisUnit", VariableObject.Type.V_Object));
        AddVariable(new VariableObject("position", VariableObject.Type.Position));
        AddVariable(new VariableObject("lastMoveDir", VariableObject.Type.Position));
        AddVariable(new VariableObject("lastActiveTarget", VariableObject.Type.V_Object));
        AddVariable(new VariableObject("targetDir", VariableObject.Type.Position));
        AddVariable(new VariableObject("targetPosition", VariableObject.Type.Position));
    }

    public void AddVariable(VariableObject variableObject) {
        variableList.Add(variableObject);
    }

    /// <summary>
    /// The other container's variables are shared, not copied.
    /// </summary>
    public void AddVariableContainer(VariableObjectContainer variableObjectContainer) {
        variableList.AddRange(variableObjectContainer.variableList);
    }

    /// <summary>
    /// The first variable with this name, or null.
    /// </summary>
    public VariableObject GetVariable(string variableName) {
        foreach (VariableObject variableObject in variableList) {
            if (variableObject.name == variableName) return variableObject;
        }
        return null;
    }

    public VariableObjectContainer Clone() {
        VariableObjectContainer clone = new VariableObjectContainer();
        foreach (VariableObject variableObject in variableList) {
            clone.AddVariable(variableObject.Clone());
        }
        return clone;
    }

    public string Save() {
        return MyUtils.Save_ListEndPoints(variableList, VariableObject.Save_Static, "VARIABLEOBJECTCONTAINER");
    }

    public static VariableObjectContainer Load(string save) {
        return new VariableObjectContainer {
            variableList = MyUtils.Load_ListEndPoints(save, VariableObject.Load, "VARIABLEOBJECTCONTAINER"),
        };
    }
}
