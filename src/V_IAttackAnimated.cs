/*
 * Raises an event when an attack animation reaches a trigger.
 */
using System;
using UnityEngine;

public interface V_IAttackAnimated {
    event EventHandler<V_IAttackAnimated_Class.OnAnimTriggerEventArgs> OnAnimTrigger;
}
