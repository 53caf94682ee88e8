/*
 * Gives each unit its starting variables: a default set rebuilt by SetupDefaultUnitVariables, plus
 * an extra set the user defines. Only the extra set is saved. AddAction clones both into a new
 * V_ObjectLogic_UnitVariables on the unit, which code blocks fetch during their Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/*
 * Defines the starting UnitVariables of given unit
 * */
public class UnitAction_UnitVariables : UnitAction {

    /// <summary>
    /// Holds the logic from the latest AddAction only, since each call replaces it.
    /// </summary>
    private V_ObjectLogic_UnitVariables logicUnitVariables;
    public VariableObjectContainer extraUnitVariableContainer;
    public VariableObjectContainer unitVariableObjectContainer;

    public UnitAction_UnitVariables() {
        type = Type.UnitVariables;
        extraUnitVariableContainer = new VariableObjectContainer();
        unitVariableObjectContainer = new VariableObjectContainer();
        unitVariableObjectContainer.SetupDefaultUnitVariables();
    }

    public UnitAction_UnitVariables(string save) {
        string[] saveSplit = MyUtils.LoadStringWithEndpoints(save, "UNITACTION");
        type = (Type)Int32.Parse(saveSplit[0]);
        nameReadable = saveSplit[1];
        extraUnitVariableContainer = VariableObjectContainer.Load(saveSplit[2]);

        // The defaults are not in the save, so they are always rebuilt here.
        unitVariableObjectContainer = new VariableObjectContainer();
        unitVariableObjectContainer.SetupDefaultUnitVariables();
    }

    public override void AddAction(V_Object unitObject) {
        // Cloning keeps each unit's values apart from the template and from other units.
        logicUnitVariables = new V_ObjectLogic_UnitVariables(unitObject, unitVariableObjectContainer.Clone());
        logicUnitVariables.AddExtraVariableContainer(extraUnitVariableContainer.Clone());
        unitObject.AddActiveLogic(logicUnitVariables);
    }

    public override string Save() {
        string[] saveSplit = new string[]{ (int)type + "",
            nameReadable,
            extraUnitVariableContainer.Save(),
        };
        return MyUtils.SaveStringWithEndpoints(saveSplit, "UNITACTION");
    }
}
