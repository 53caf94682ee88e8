/*
 * Groups logics by state key and keeps only the group of the current state active.
 */
using System.Collections.Generic;
using UnityEngine;

// Makes it possible to switch the active state of multiple logics at once (by key string)
public class V_ObjectLogic_StateSwitching {

    Dictionary<string, V_ObjectLogic_SubLogic> stateLogicDic;

    string activeState;

    public V_ObjectLogic_StateSwitching() {
        this.stateLogicDic = new Dictionary<string, V_ObjectLogic_SubLogic>();

        activeState = null;
    }

    public void AddStateLogic(string state, V_IActiveInactive logic) {
        if (!this.stateLogicDic.ContainsKey(state)) {
            this.stateLogicDic[state] = new V_ObjectLogic_SubLogic();
        }

        // A logic added later still matches the current state; while no state is set (null), every
        // added logic starts inactive.
        if (state == activeState) {
            logic.SetActive();
        }
        else {
            logic.SetInactive();
        }

        this.stateLogicDic[state].AddSubLogic(logic);
    }

    /// <summary>
    /// The state must already have been added, or the dictionary lookup throws. Setting the current
    /// state again deactivates and then reactivates its group, which restarts a
    /// V_ObjectLogic_Timer.
    /// </summary>
    public void SetActiveState(string state) {
        if (activeState != null) {
            // Remove Current active State
            stateLogicDic[activeState].SetInactive();
        }

        activeState = state;
        stateLogicDic[activeState].SetActive();
    }
}
