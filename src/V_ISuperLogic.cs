/*
 * Holds one overriding active logic with a priority, given either as a number or as a function.
 * TrySetSuperLogic returns whether the logic was taken, while SetSuperLogic returns nothing. Both
 * take a callback for interruption. OnSuperLogicChanged reports changes, and
 * ClearSuperLogicIfMatches takes the logic to compare against.
 */
using System;
using UnityEngine;

public interface V_ISuperLogic {
    event EventHandler<V_ISuperLogic_Class.OnSuperLogicChangedEventArgs> OnSuperLogicChanged;

    bool HasSuperLogic();

    V_IObjectActiveLogic GetSuperLogic();
    int GetSuperLogicPriority();

    void Update(float deltaTime);

    bool TrySetSuperLogic(V_IObjectActiveLogic objectLogic, int objectLogicPriority, Action OnSuperLogicInterrupted = null);
    bool TrySetSuperLogic(V_IObjectActiveLogic objectLogic, Func<int> GetObjectLogicPriorityFunc, Action OnSuperLogicInterrupted);

    void SetSuperLogic(V_IObjectActiveLogic objectLogic, int objectLogicPriority, Action OnSuperLogicInterrupted = null);
    void SetSuperLogic(V_IObjectActiveLogic objectLogic, Func<int> GetObjectLogicPriorityFunc, Action OnSuperLogicInterrupted);

    void ClearSuperLogic();

    void ClearSuperLogicIfMatches(V_IObjectActiveLogic objectLogic);

    string DebugText();

}
