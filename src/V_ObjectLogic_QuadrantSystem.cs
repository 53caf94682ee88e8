/*
 * Keeps an object registered in the QuadrantSystem cell that matches its position. The constructor
 * registers it at once. LateUpdate rechecks on a cooldown and, when the position has crossed into
 * another quadrant, moves the registration and raises OnChangeQuadrant with both quadrants.
 * DestroySelf removes the object from the quadrant it was last in. The same quadrantTypeArr is
 * passed for adding, moving and removing.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_QuadrantSystem : V_IDestroySelf {

    public class OnChangeQuadrantEventArgs : EventArgs {
        public QuadrantSystem.Single previousQuadrant;
        public QuadrantSystem.Single activeQuadrant;
    }

    private V_Object instanceObject;
    private V_ICooldown cooldown;
    private Func<Vector3> GetPosition;

    private QuadrantSystem.Single activeQuadrant;
    private QuadrantSystem.Single.Type[] quadrantTypeArr;

    public V_ObjectLogic_QuadrantSystem(V_Object instanceObject, V_ICooldown cooldown, QuadrantSystem.Single.Type[] quadrantTypeArr, Func<Vector3> GetPosition) {
        this.instanceObject = instanceObject;
        this.cooldown = cooldown;
        this.quadrantTypeArr = quadrantTypeArr;
        this.GetPosition = GetPosition;

        activeQuadrant = QuadrantSystem.AddObjectToQuadrant(instanceObject, quadrantTypeArr, GetPosition());
    }

    public event EventHandler<OnChangeQuadrantEventArgs> OnChangeQuadrant;

    // Because of scripts that sometimes run before this
    public void LateUpdate(float deltaTime) {
        // Between checks, the stored quadrant may lag behind the real position.
        if (!this.cooldown.TryUpdateAutoReset(deltaTime)) return;

        QuadrantSystem.Single newQuadrant;
        bool isDifferent = QuadrantSystem.IsDifferentQuadrant(activeQuadrant, GetPosition(), out newQuadrant);

        if (isDifferent) {
            QuadrantSystem.Single previousQuadrant = activeQuadrant;
            // activeQuadrant takes ChangeObjectQuadrant's result, so DestroySelf later removes the
            // object from the new cell.
            activeQuadrant = QuadrantSystem.ChangeObjectQuadrant(activeQuadrant, instanceObject, quadrantTypeArr, newQuadrant);
            if (OnChangeQuadrant != null) OnChangeQuadrant(this, new OnChangeQuadrantEventArgs { previousQuadrant = previousQuadrant, activeQuadrant = activeQuadrant });
        }
    }

    public void DestroySelf() {
        QuadrantSystem.RemoveObjectFromQuadrant(activeQuadrant, instanceObject, quadrantTypeArr);
    }
}
