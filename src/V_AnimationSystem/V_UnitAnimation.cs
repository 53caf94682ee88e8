using System;
using UnityEngine;
using OnAnimComplete = V_AnimationSystem.V_UnitSkeleton.OnAnimComplete;
using OnAnimTrigger = V_AnimationSystem.V_UnitSkeleton.OnAnimTrigger;
using OnAnimInterrupted = V_AnimationSystem.V_UnitSkeleton.OnAnimInterrupted;

namespace V_AnimationSystem {

    /// <summary>
    /// Picks what a unit's skeleton plays: an animation, or the one of an animation type that
    /// faces a direction. PlayAnim keeps an animation that is already playing going; PlayAnimForced
    /// always starts it again. The skeleton's Update advances it and calls the actions.
    /// </summary>
    public class V_UnitAnimation {

        private V_UnitSkeleton unitSkeleton;
        private Vector3 lastDir = new Vector3(0, -1);

        public bool IsOnAnimCompleteEqual(OnAnimComplete onAnimComplete) { return unitSkeleton.IsOnAnimCompleteEqual(onAnimComplete); }
        public void ClearOnAnimInterruptedIfMatches(OnAnimInterrupted onAnimInterrupted) { unitSkeleton.ClearOnAnimInterruptedIfMatches(onAnimInterrupted); }

        public V_UnitAnimation(V_UnitSkeleton unitSkeleton) {
            this.unitSkeleton = unitSkeleton;
        }

        public void PlayAnim(UnitAnim unitAnim, float frameRateMod = 1f, OnAnimComplete onAnimComplete = null, OnAnimTrigger onAnimTrigger = null, OnAnimInterrupted onAnimInterrupted = null) {
            if (unitAnim == unitSkeleton.GetActiveUnitAnim()) return;
            PlayAnimForced(unitAnim, frameRateMod, onAnimComplete, onAnimTrigger, onAnimInterrupted);
        }

        public void PlayAnim(UnitAnimType unitAnimType, Vector3 dir, float frameRateMod = 1f, OnAnimComplete onAnimComplete = null, OnAnimTrigger onAnimTrigger = null, OnAnimInterrupted onAnimInterrupted = null) {
            lastDir = dir;
            PlayAnim(unitAnimType.GetUnitAnim(dir), frameRateMod, onAnimComplete, onAnimTrigger, onAnimInterrupted);
        }

        public void PlayAnimForced(UnitAnim unitAnim, float frameRateMod = 1f, OnAnimComplete onAnimComplete = null, OnAnimTrigger onAnimTrigger = null, OnAnimInterrupted onAnimInterrupted = null) {
            unitSkeleton.PlayAnim(unitAnim, frameRateMod, onAnimComplete, onAnimTrigger, onAnimInterrupted);
        }

        public void PlayAnimForced(UnitAnimType unitAnimType, Vector3 dir, float frameRateMod, OnAnimComplete onAnimComplete = null, OnAnimTrigger onAnimTrigger = null, OnAnimInterrupted onAnimInterrupted = null) {
            lastDir = dir;
            PlayAnimForced(unitAnimType.GetUnitAnim(dir), frameRateMod, onAnimComplete, onAnimTrigger, onAnimInterrupted);
        }

        public void PlayAnimForced(UnitAnimType unitAnimType, Vector3 dir, float frameRateMod, Action onAnimComplete) {
            PlayAnimForced(unitAnimType, dir, frameRateMod, (UnitAnim unitAnim) => onAnimComplete());
        }

        /// <summary>
        /// Plays the type facing the direction of the last animation played with a direction.
        /// </summary>
        public void PlayAnimForced(UnitAnimType unitAnimType, float frameRateMod, OnAnimComplete onAnimComplete, OnAnimTrigger onAnimTrigger, OnAnimInterrupted onAnimInterrupted) {
            PlayAnimForced(unitAnimType, lastDir, frameRateMod, onAnimComplete, onAnimTrigger, onAnimInterrupted);
        }

        /// <summary>
        /// While an animation of this type plays, turns it to face dir without restarting it.
        /// </summary>
        public void UpdateAnim(UnitAnimType unitAnimType, Vector3 dir, float frameRateMod) {
            UnitAnim activeUnitAnim = unitSkeleton.GetActiveUnitAnim();
            if (activeUnitAnim == null || activeUnitAnim.GetUnitAnimType() != unitAnimType) return;
            lastDir = dir;
            UnitAnim unitAnim = unitAnimType.GetUnitAnim(dir);
            if (unitAnim != activeUnitAnim) unitSkeleton.ChangeAnim(unitAnim, frameRateMod);
        }
    }
}
