/*
 * Forwards DestroySelf to the action given at construction, which must be non-null when it is
 * called.
 */
using System;
using UnityEngine;
using BattleLib;

public class V_ObjectLogic_DestroySelf : V_IDestroySelf {

    private Action onDestroySelfAction;

    public V_ObjectLogic_DestroySelf(Action onDestroySelfAction) {
        this.onDestroySelfAction = onDestroySelfAction;
    }

    public void DestroySelf() {
        onDestroySelfAction();
    }

}
