/*
 * An attack that the caller advances by passing deltaTime to Update. BeginAttack takes a target
 * and two callbacks for cancellation and completion. The begin, cancel, complete and update events
 * report the same stages to other listeners.
 */
using System;
using UnityEngine;

public interface V_IAttack {
    event EventHandler<V_IAttack_Class.OnBeginAttackEventArgs> OnBeginAttack;
    event EventHandler OnCancelAttack;
    event EventHandler<V_IAttack_Class.OnCompleteAttackEventArgs> OnCompleteAttack;

    event EventHandler<V_IAttack_Class.OnUpdateEventArgs> OnUpdate;

    void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete);

    /// <summary> Call this to stop attacking if needed </summary>
    void CancelAttack();

    float GetAttackRange();

    void Update(float deltaTime);
}
