/*
 * Builds two V_UnitSkeleton_Composite_Simple objects on the same unit skeleton, one from the aim
 * animations and one from the shoot animations. isActive records whether the weapon should be
 * shown. isShooting decides which composite receives new aim targets. Shoot turns on the shoot
 * composite, and when its animation finishes it hands control back to the aim composite, pointed
 * at the same target.
 */
using System;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// Aims a weapon at a target with right- or left-facing aim animations, and plays the matching
    /// shoot animation before going back to aiming.
    /// </summary>
    public class V_UnitSkeleton_Composite_Weapon : V_IActiveInactive {

        private V_Object parentObject;
        private V_UnitSkeleton unitSkeleton;
        private V_UnitSkeleton_Composite_Simple aimComposite;
        private V_UnitSkeleton_Composite_Simple shootComposite;
        private Vector3 positionOffset = new Vector3(0, -2f);
        private bool isActive;
        private bool isShooting;

        public V_UnitSkeleton_Composite_Weapon(V_Object parentObject, V_UnitSkeleton unitSkeleton, UnitAnim aimRight, UnitAnim aimLeft, UnitAnim shootRight, UnitAnim shootLeft) {
            this.parentObject = parentObject;
            this.unitSkeleton = unitSkeleton;
            SetAnims(aimRight, aimLeft, shootRight, shootLeft);
        }

        /// <summary>
        /// Rebuilding replaces both composites, so the stored offset is applied again and
        /// isShooting is cleared. A shot already under way keeps its own composite (see Shoot).
        /// </summary>
        public void SetAnims(UnitAnim aimRight, UnitAnim aimLeft, UnitAnim shootRight, UnitAnim shootLeft) {
            aimComposite = new V_UnitSkeleton_Composite_Simple(parentObject, unitSkeleton, aimRight, aimLeft, null);
            shootComposite = new V_UnitSkeleton_Composite_Simple(parentObject, unitSkeleton, shootRight, shootLeft, null);
            aimComposite.SetPositionOffset(positionOffset);
            shootComposite.SetPositionOffset(positionOffset);
            isShooting = false;
            if (isActive) aimComposite.SetActive();
        }

        public void SetActive() {
            isActive = true;
            aimComposite.SetActive();
        }

        public void SetInactive() {
            isActive = false;
            aimComposite.SetInactive();
            shootComposite.SetInactive();
        }

        public void SetPositionOffset(Vector3 positionOffset) {
            this.positionOffset = positionOffset;
            aimComposite.SetPositionOffset(positionOffset);
            shootComposite.SetPositionOffset(positionOffset);
        }

        public void SetAimTarget(Vector3 aimTargetPosition) {
            (isShooting ? shootComposite : aimComposite).SetAimTarget(aimTargetPosition);
        }

        public void Shoot(Vector3 aimTargetPosition, Action onShootComplete) {
            // The composite is captured so the callback can tell whether SetAnims ran during the
            // shot. If it did, the callback only turns off the old composite, because SetAnims has
            // already cleared isShooting and reactivated aiming.
            V_UnitSkeleton_Composite_Simple activeShootComposite = shootComposite;
            isShooting = true;
            activeShootComposite.SetActive();
            activeShootComposite.PlayAnim(aimTargetPosition, () => {
                activeShootComposite.SetInactive();
                if (activeShootComposite == shootComposite) {
                    isShooting = false;
                    // Aiming resumes only if SetInactive hasn't been called in the meantime;
                    // onShootComplete runs either way.
                    if (isActive) {
                        aimComposite.SetActive();
                        aimComposite.SetAimTarget(aimTargetPosition);
                    }
                }
                onShootComplete();
            });
        }
    }
}
