/*
 * Shows a stun indicator parented above a unit. The indicator starts hidden and is shown or hidden
 * by the stun actee's start and over events.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;

public class V_ObjectTransform_Stunned : V_IDestroySelf {
    
    private V_IObjectTransform objectTransformParent;
    private Transform transform;

    public V_ObjectTransform_Stunned(V_IObjectTransform objectTransformParent, V_IStun_Actee stunActee) {
        this.objectTransformParent = objectTransformParent;
        this.transform = UnityEngine.Object.Instantiate(Resource_Loader.Load<GameObject>("pfStunned"), Vector3.zero, Quaternion.identity).transform;
        transform.SetParent(objectTransformParent.GetTransform());
        // These are set after parenting, so the position and scale are relative to the unit.
        transform.localPosition = new Vector3(0, 7.5f);
        transform.localScale = new Vector3(10, 10);

        SetVisible(false);

        stunActee.OnStunStart += OnStunStart;
        stunActee.OnStunOver += OnStunOver;
    }

    public void SetVisible(bool visible) {
        // Unity's overloaded null check also skips the call after the indicator object has been
        // destroyed.
        if (transform != null) {
            transform.gameObject.SetActive(visible);
        }
    }

    public void DestroySelf() {

    }

    private void OnStunStart(object sender, EventArgs e) {
        SetVisible(true);
    }
    private void OnStunOver(object sender, EventArgs e) {
        SetVisible(false);
    }
}
