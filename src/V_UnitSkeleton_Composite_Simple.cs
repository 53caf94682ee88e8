/*
 * Drives a unit skeleton with one of two aim animations, one for targets on the right and one for
 * the left. Each is cloned from the given UnitAnim. SetActive installs the right-hand animation,
 * on the named body parts or on all of them. SetAimTarget chooses a side from the direction to the
 * target, swaps animations when the side changes, and applies that direction with a sorting
 * offset. PlayAnim aims first, then restarts the animation and schedules the completion callback
 * to fire after the first anim's timer.
 */
using System;
using UnityEngine;
using V_AnimationSystem;
using CodeMonkey.Utils;

public class V_UnitSkeleton_Composite_Simple : V_IActiveInactive {

    private V_Object parentObject;
    private V_UnitSkeleton unitSkeleton;
    private UnitAnim aimRight;
    private UnitAnim aimLeft;
    private UnitAnim activeAim;
    private Vector3 aimTargetPosition;
    private bool isActive;
    private bool usingSkeletonRight;
    private Vector3 positionOffset;
    private string[] bodyPartNameArr;

    public V_UnitSkeleton_Composite_Simple(V_Object parentObject, V_AnimationSystem.V_UnitSkeleton unitSkeleton, UnitAnim aimRight, UnitAnim aimLeft, params string[] bodyPartNameArr) {
        this.parentObject = parentObject;
        this.unitSkeleton = unitSkeleton;
        this.aimRight = aimRight.Clone();
        this.aimLeft = aimLeft.Clone();
        this.bodyPartNameArr = bodyPartNameArr;
        // The default offset is (0,-2), and SetAimTarget passes it to ApplyAimDir.
        SetPositionOffset(new Vector3(0, -2f));
        SetInactive();
    }

    public void SetActive() {
        isActive = true;
        usingSkeletonRight = true;
        activeAim = aimRight;
		// A null name array replaces every body part; otherwise only the named ones change. The
		// side swaps in SetAimTarget and PlayAnim always replace every body part.
		if (bodyPartNameArr == null) {
			unitSkeleton.ReplaceAllBodyPartsInAnimation(activeAim);
		} else {
			unitSkeleton.ReplaceBodyPartSkeletonAnim(activeAim, bodyPartNameArr);
		}
        unitSkeleton.GetSkeletonUpdater().SetHasVariableSortingOrder(true);
    }

    public void SetInactive() {
        isActive = false;
    }

    public void SetPositionOffset(Vector3 positionOffset) {
        this.positionOffset = positionOffset;
    }

    public void SetAimTarget(Vector3 aimTargetPosition) {
		
        this.aimTargetPosition = aimTargetPosition;

		Vector3 dir = (aimTargetPosition - parentObject.GetPosition()).normalized;
		UnitAnim.AnimDir animDir = UnitAnim.GetAnimDirFromVector(dir);
		switch (animDir) {
			default:
				// Only the three left-facing directions select aimLeft; every other direction uses
				// aimRight. The skeleton is reloaded only when the side changes.
				if (!usingSkeletonRight) {
					usingSkeletonRight = true;
					activeAim = aimRight;
					unitSkeleton.ReplaceAllBodyPartsInAnimation(activeAim);
				}
				break;
			case UnitAnim.AnimDir.Left:
			case UnitAnim.AnimDir.DownLeft:
			case UnitAnim.AnimDir.UpLeft:
				if (usingSkeletonRight) {
					usingSkeletonRight = false;
					activeAim = aimLeft;
					unitSkeleton.ReplaceAllBodyPartsInAnimation(activeAim);
				}
				break;
		}
		// The offset is +2000 unless the 4-way direction is Up, in which case it is -2000.
		bool vectorPlusX = UnitAnim.GetAnimDirFromVectorLimit4Directions(dir) != UnitAnim.AnimDir.Up;
		int sortingLayerOffset = 2000;
		if (usingSkeletonRight) {
			activeAim.ApplyAimDir(dir, positionOffset, vectorPlusX ? sortingLayerOffset : -sortingLayerOffset);
		} else {
			// The left animation gets the direction turned 180 degrees, so (-1,0) is passed as
			// (1,0).
			activeAim.ApplyAimDir(UtilsClass.ApplyRotationToVector(dir, 180), positionOffset, vectorPlusX ? sortingLayerOffset : -sortingLayerOffset);
		}

	}

    public void PlayAnim(Vector3 aimTargetPosition, Action onAnimCompleted) {
        SetAimTarget(aimTargetPosition);
        Action delayedOnAnimCompletedAction = delegate() {
            onAnimCompleted();
        };
        activeAim.ResetAnims();
        // The callback fires after the timer length of the first animation in activeAim.
        V_ObjectLogic_FunctionTimer_Static.CreateFunctionTimer(parentObject, delayedOnAnimCompletedAction, activeAim.GetAnims()[0].GetAnimTimer());
		unitSkeleton.ReplaceAllBodyPartsInAnimation(activeAim);
    }
}
