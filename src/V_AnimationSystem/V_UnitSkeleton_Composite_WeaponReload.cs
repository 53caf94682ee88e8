/*
 * Wraps one V_UnitSkeleton_Composite_Simple, built from the right and left reload animations on
 * the unit's skeleton. It passes activation, offset, aim target and playback on to that composite.
 * isActive remembers the requested state, so SetAnims, which replaces the composite, can
 * reactivate the new one.
 */
using System;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// Plays a right- or left-facing reload animation on the body parts it holds, aimed at a
    /// target.
    /// </summary>
    public class V_UnitSkeleton_Composite_WeaponReload : V_IActiveInactive {

        private V_Object parentObject;
        private V_UnitSkeleton unitSkeleton;
        private V_UnitSkeleton_Composite_Simple reloadComposite;
        private Vector3 positionOffset = new Vector3(0, -2f);
        private bool isActive;

        public V_UnitSkeleton_Composite_WeaponReload(V_Object parentObject, V_UnitSkeleton unitSkeleton, UnitAnim reloadRight, UnitAnim reloadLeft) {
            this.parentObject = parentObject;
            this.unitSkeleton = unitSkeleton;
            SetAnims(reloadRight, reloadLeft);
        }

        /// <summary>
        /// The new composite receives the stored offset, so an offset set earlier survives a change
        /// of animations.
        /// </summary>
        public void SetAnims(UnitAnim reloadRight, UnitAnim reloadLeft) {
            reloadComposite = new V_UnitSkeleton_Composite_Simple(parentObject, unitSkeleton, reloadRight, reloadLeft, null);
            reloadComposite.SetPositionOffset(positionOffset);
            if (isActive) reloadComposite.SetActive();
        }

        public void SetActive() {
            isActive = true;
            reloadComposite.SetActive();
        }

        public void SetInactive() {
            isActive = false;
            reloadComposite.SetInactive();
        }

        public void SetPositionOffset(Vector3 positionOffset) {
            this.positionOffset = positionOffset;
            reloadComposite.SetPositionOffset(positionOffset);
        }

        public void SetAimTarget(Vector3 aimTargetPosition) {
            reloadComposite.SetAimTarget(aimTargetPosition);
        }

        /// <summary>
        /// Unlike Weapon.Shoot, this doesn't call SetActive on the composite first.
        /// onReloadComplete goes straight to its PlayAnim, so nothing in this class changes when
        /// the reload finishes.
        /// </summary>
        public void Reload(Vector3 aimTargetPosition, Action onReloadComplete) {
            reloadComposite.PlayAnim(aimTargetPosition, onReloadComplete);
        }
    }
}
