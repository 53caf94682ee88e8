/*
 * Extends the base attack with an overridable OnAnimTrigger event that carries a unit animation
 * type and a trigger string.
 */
using UnityEngine;

/// <summary>
/// Attack that animates
/// </summary>
public class V_IAttackAnimated_Class : V_IAttack_Class, V_IAttackAnimated {

    public class OnAnimTriggerEventArgs : System.EventArgs {
        public V_AnimationSystem.UnitAnimType unitAnimType;
        public string trigger;
    }
    public virtual event System.EventHandler<OnAnimTriggerEventArgs> OnAnimTrigger;

}
