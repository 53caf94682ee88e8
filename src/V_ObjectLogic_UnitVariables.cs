/*
 * Publishes the unit's current state into a named variable container so that other code can read
 * it. The constructor stores the unit itself under thisUnit once. Each update refreshes the
 * position, the last move direction, the last active target, and the direction to and position of
 * that target. Both super logic update paths call Update, so the values refresh whether or not
 * this logic holds the slot.
 */
using UnityEngine;

public class V_ObjectLogic_UnitVariables : V_IObjectActiveLogic
{
    private V_Object parentObject;
    private VariableObjectContainer unitVariableObjectContainer;
    
    public V_ObjectLogic_UnitVariables(V_Object parentObject, VariableObjectContainer unitVariableObjectContainer)
    {
        this.parentObject = parentObject;
        this.unitVariableObjectContainer = unitVariableObjectContainer;
        unitVariableObjectContainer.GetVariable("thisUnit").Set(parentObject);
    }

    public void AddExtraVariableContainer(VariableObjectContainer extraVariableContainer)
    {
        unitVariableObjectContainer.AddVariableContainer(extraVariableContainer);
    }

    public VariableObjectContainer GetUnitVariableObjectContainer()
    {
        return unitVariableObjectContainer;
    }

    public void Update(float deltaTime)
    {
        unitVariableObjectContainer.GetVariable("position").Set(0, parentObject.GetPosition(), "", 0, "FFFFFF", null);

        unitVariableObjectContainer.GetVariable("lastMoveDir").Set(0, parentObject.GetLogic<V_IObjectWalker>().GetLastMoveDir(), "", 0, "FFFFFF", null);


        // Reads the target from the unit's attack logic. Without a target, targetDir falls back to
        // (0, -1) and targetPosition to the unit's own position, so the variables still get a
        // value.
        V_Object target = parentObject.GetLogic<V_ObjectLogic_AttackSingleTarget>().GetLastActiveTarget();
        unitVariableObjectContainer.GetVariable("lastActiveTarget").Set(target);


        if (target != null)
        {
            Vector3 dirToTarget = (target.GetPosition() - parentObject.GetPosition());

            // Normalized, so only the direction is stored, not the distance.
            Vector3 targetDir = dirToTarget.normalized;
            unitVariableObjectContainer.GetVariable("targetDir").Set(0, targetDir, "", 0, "FFFFFF", null);
            unitVariableObjectContainer.GetVariable("targetPosition").Set(0, target.GetPosition(), "", 0, "FFFFFF", null);


        }
        else
        {
            unitVariableObjectContainer.GetVariable("targetDir").Set(0, new Vector3(0, -1), "", 0, "FFFFFF", null);
            unitVariableObjectContainer.GetVariable("targetPosition").Set(0, parentObject.GetPosition(), "", 0, "FFFFFF", null);
        }

    }



    public void UpdateAsSuperLogicActive(float deltaTime)
    {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime)
    {
        Update(deltaTime);
    }
}
