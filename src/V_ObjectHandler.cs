using System;
using UnityEngine;

/*
 * Object Handler - Handles specific MonoBehaviour logic for specific Objects
 * 
 * -- Everytime a new object has to use MonoBehaviour's Update or LateUpdate, those should be implemented here
 * */
public class V_ObjectHandler : MonoBehaviour {

    /* Update */
    private MyUtils.DelVoid onUpdate = delegate () { };
    public void SetOnUpdate(MyUtils.DelVoid onUpdate) {
        // Handlers are added, never replaced, despite the Set name, so calling twice runs both.
        this.onUpdate += onUpdate;
    }
    private void Update() {
        onUpdate();
    }

    /* Late Update */
    private MyUtils.DelVoid onLateUpdate = delegate () { };
    public void SetOnLateUpdate(MyUtils.DelVoid onLateUpdate) {
        this.onLateUpdate += onLateUpdate;
    }
    private void LateUpdate() {
        onLateUpdate();
    }
}
