/*
 * Holds a list of logics and switches them all active or inactive together, in the order they were
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_SubLogic {

    List<V_IActiveInactive> logicList;

    public V_ObjectLogic_SubLogic() {
        logicList = new List<V_IActiveInactive>();
    }

    /// <summary>
    /// There is no duplicate check, so a logic added twice receives each call twice.
    /// </summary>
    public void AddSubLogic(V_IActiveInactive logic) {
        this.logicList.Add(logic);
    }

    public void SetActive() {
        foreach (V_IActiveInactive iActiveInactive in logicList) {
            iActiveInactive.SetActive();
        }
    }

    public void SetInactive() {
        foreach (V_IActiveInactive iActiveInactive in logicList) {
            iActiveInactive.SetInactive();
        }
    }
}
