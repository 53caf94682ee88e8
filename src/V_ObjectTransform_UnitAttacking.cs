/*
 * Shows an attack indicator above a unit while its skeleton plays the given attack animation type.
 * Every animation play shows or hides the indicator depending on whether its type matches, and the
 * attack-finished trigger hides it.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;
using V_AnimationSystem;

public class V_ObjectTransform_UnitAttacking : V_IDestroySelf {
    
    private V_IObjectTransform objectTransformParent;
    private Transform transform;

    public V_ObjectTransform_UnitAttacking(V_IObjectTransform objectTransformParent, V_UnitSkeleton unitSkeleton, UnitAnimType attackUnitAnimType, String attackFinishedTrigger) {
        this.objectTransformParent = objectTransformParent;
        this.transform = UnityEngine.Object.Instantiate(Resource_Loader.Load<GameObject>("pfAttacking"), Vector3.zero, Quaternion.identity).transform;
        // Passing false keeps the prefab's local values, so the position and scale set below are
        // relative to the parent.
        transform.SetParent(objectTransformParent.GetTransform(), false);
        transform.localPosition = new Vector3(0, 12.2f);
        transform.localScale = new Vector3(5, 5);

        SetVisible(false);

        // Any animation of a different type hides the indicator, even before the finished trigger
        // arrives.
        unitSkeleton.OnAnyPlayAnim += (UnitAnim unitAnim) => {
            UnitAnimType newUnitAnimType = unitAnim.GetUnitAnimType();
            SetVisible(newUnitAnimType == attackUnitAnimType);
        };
        unitSkeleton.OnAnyAnimTrigger += (String trigger) => {
            if (trigger == attackFinishedTrigger) {
                SetVisible(false);
            }
        };
    }

    public void SetVisible(bool visible) {
        transform.gameObject.SetActive(visible);
    }

    public void DestroySelf() {

    }
}
