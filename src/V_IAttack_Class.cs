/*
 * Default attack that supplies the event-args types and virtual events for subclasses. Every
 * method is an empty or zero-returning virtual, so the base attack starts, cancels and updates
 * nothing and reports a range of zero.
 */
using UnityEngine;

/// <summary>
/// Attack
/// </summary>
public class V_IAttack_Class : V_IAttack {

    public class OnBeginAttackEventArgs : System.EventArgs {
        public V_IAttackTarget attackTarget;
    }
    public class OnCompleteAttackEventArgs : System.EventArgs {
        public V_IAttackTarget attackTarget;
    }
    public class OnUpdateEventArgs : System.EventArgs {
        public float deltaTime;
    }

    public virtual event System.EventHandler<OnBeginAttackEventArgs> OnBeginAttack;
    public virtual event System.EventHandler OnCancelAttack;
    public virtual event System.EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;
    public virtual event System.EventHandler<OnUpdateEventArgs> OnUpdate;

    /// <summary>
    /// The base ignores both callbacks, so neither one is invoked unless a subclass overrides this
    /// method.
    /// </summary>
    public virtual void BeginAttack(V_IAttackTarget attackTarget, System.Action OnAttackCancelled, System.Action OnAttackComplete) { }
    
    public virtual void CancelAttack() { }
    
    public virtual float GetAttackRange() { return 0f; }
    
    public virtual void Update(float deltaTime) { }
}
