using System;
using System.Linq;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// Plays unit animations on a unit's body: each Update advances the body parts by time, calls
    /// the playing animation's trigger action at each triggered frame and its complete action each
    /// time it reaches its end (it then loops), and redraws the body mesh.
    /// </summary>
    public class V_UnitSkeleton {

        public delegate Vector3 DelConvertLocalPositionToWorldPosition(Vector3 position);
        public delegate void OnAnimComplete(UnitAnim unitAnim);
        public delegate void OnAnimTrigger(string trigger);
        public delegate void OnAnimInterrupted(UnitAnim interruptedUnitAnim, UnitAnim unitAnim, bool alreadyLooped);

        public event Action<UnitAnim> OnAnyPlayAnim;
        public event Action<string> OnAnyAnimTrigger;

        private DelConvertLocalPositionToWorldPosition delConvertLocalPositionToWorldPosition;
        private V_Skeleton_Updater skeletonUpdater;
        private UnitAnim activeUnitAnim;
        private float frameRateMod = 1f;
        private OnAnimComplete onAnimComplete;
        private OnAnimTrigger onAnimTrigger;
        private OnAnimInterrupted onAnimInterrupted;
        private bool alreadyLooped;
        private int playCount;
        private bool isCompleting;
        private float blendTimer;
        private Action onBlendComplete;

        public V_UnitSkeleton(float spriteSheetSize, DelConvertLocalPositionToWorldPosition delConvertLocalPositionToWorldPosition, Action<Mesh> setBodyMesh) {
            this.delConvertLocalPositionToWorldPosition = delConvertLocalPositionToWorldPosition;
            skeletonUpdater = new V_Skeleton_Updater(spriteSheetSize, setBodyMesh);
        }

        /// <summary>
        /// Starts unitAnim from its first frame. The animation this replaces gets its interrupted
        /// action, unless the replacement is started from its own complete action.
        /// </summary>
        public bool IsOnAnimCompleteEqual(OnAnimComplete onAnimComplete) { return this.onAnimComplete == onAnimComplete; }
        public void ClearOnAnimInterruptedIfMatches(OnAnimInterrupted onAnimInterrupted) { if (this.onAnimInterrupted == onAnimInterrupted) this.onAnimInterrupted = null; }

        public void PlayAnim(UnitAnim unitAnim, float frameRateMod, OnAnimComplete onAnimComplete, OnAnimTrigger onAnimTrigger, OnAnimInterrupted onAnimInterrupted) {
            UnitAnim interruptedUnitAnim = activeUnitAnim;
            OnAnimInterrupted interruptedAction = isCompleting ? null : this.onAnimInterrupted;
            bool interruptedAlreadyLooped = alreadyLooped;

            activeUnitAnim = unitAnim;
            this.frameRateMod = frameRateMod;
            this.onAnimComplete = onAnimComplete;
            this.onAnimTrigger = onAnimTrigger;
            this.onAnimInterrupted = onAnimInterrupted;
            alreadyLooped = false;
            playCount++;
            skeletonUpdater.SetAnims(unitAnim.Clone().GetAnims());

            OnAnyPlayAnim?.Invoke(unitAnim);
            interruptedAction?.Invoke(interruptedUnitAnim, unitAnim, interruptedAlreadyLooped);
        }

        /// <summary>
        /// Switches to unitAnim at the frame the playing animation has reached, keeping its
        /// actions.
        /// </summary>
        public void ChangeAnim(UnitAnim unitAnim, float frameRateMod) {
            V_Skeleton_Anim[] anims = unitAnim.Clone().GetAnims();
            V_Skeleton_Anim[] activeAnims = GetAnims();
            if (activeAnims.Length > 0) {
                foreach (V_Skeleton_Anim anim in anims) anim.CopyTime(activeAnims[0]);
            }
            activeUnitAnim = unitAnim;
            this.frameRateMod = frameRateMod;
            skeletonUpdater.SetAnims(anims);
        }

        public UnitAnim GetActiveUnitAnim() {
            return activeUnitAnim;
        }

        public void Update(float deltaTime) {
            int updatePlayCount = playCount;
            bool completed = false;
            V_Skeleton_Anim[] anims = GetAnims();
            for (int i = 0; i < anims.Length && playCount == updatePlayCount; i++) {
                bool looped = anims[i].Update(deltaTime * frameRateMod, TriggerAnim);
                if (i == 0 && looped) completed = true;
            }
            if (completed && playCount == updatePlayCount) {
                alreadyLooped = true;
                isCompleting = true;
                onAnimComplete?.Invoke(activeUnitAnim);
                isCompleting = false;
            }
            if (onBlendComplete != null) {
                blendTimer -= deltaTime;
                if (blendTimer <= 0f) {
                    Action action = onBlendComplete;
                    onBlendComplete = null;
                    action();
                }
            }
            SkeletonRefresh();
        }

        private void TriggerAnim(string trigger) {
            onAnimTrigger?.Invoke(trigger);
            OnAnyAnimTrigger?.Invoke(trigger);
        }

        public void SkeletonRefresh() {
            skeletonUpdater.Refresh();
        }

        public V_Skeleton_Updater GetSkeletonUpdater() {
            return skeletonUpdater;
        }

        public void SetHasVariableSortingOrder(bool hasVariableSortingOrder) {
            skeletonUpdater.SetHasVariableSortingOrder(hasVariableSortingOrder);
        }

        public V_Skeleton_Anim[] GetAnims() {
            return skeletonUpdater.GetAnims();
        }

        public void SetAnimsArr(V_Skeleton_Anim[] anims) {
            skeletonUpdater.SetAnims(anims);
        }

        /// <summary>
        /// The world position of the named body part now, or of the body's origin when no part
        /// has that name.
        /// </summary>
        public Vector3 GetBodyPartPosition(string bodyPartName) {
            V_Skeleton_Anim anim = GetAnims().FirstOrDefault(a => a.bodyPart.GetName() == bodyPartName);
            return delConvertLocalPositionToWorldPosition(anim == null ? Vector3.zero : anim.GetPosition());
        }

        /// <summary>
        /// Shows every body part of unitAnim in place of the skeleton's part of the same name (or
        /// adds it). The skeleton plays unitAnim's own part animations, so changes to them show.
        /// </summary>
        public void ReplaceAllBodyPartsInAnimation(UnitAnim unitAnim) {
            foreach (V_Skeleton_Anim anim in unitAnim.GetAnims()) {
                ReplaceBodyPart(anim);
            }
        }

        public void ReplaceBodyPartSkeletonAnim(UnitAnim unitAnim, params string[] bodyPartNameArr) {
            foreach (V_Skeleton_Anim anim in unitAnim.GetAnims()) {
                if (bodyPartNameArr.Contains(anim.bodyPart.GetName())) ReplaceBodyPart(anim);
            }
        }

        private void ReplaceBodyPart(V_Skeleton_Anim anim) {
            V_Skeleton_Anim[] anims = GetAnims();
            int index = Array.FindIndex(anims, a => a.bodyPart.GetName() == anim.bodyPart.GetName());
            if (index < 0) {
                SetAnimsArr(anims.Append(anim).ToArray());
            } else {
                anims[index] = anim;
            }
        }

        /// <summary>
        /// Moves the body into unitAnim and calls onComplete once blendTime seconds have passed.
        /// </summary>
        public void BlendAnimation(UnitAnim unitAnim, float blendTime, Action onComplete) {
            ReplaceAllBodyPartsInAnimation(unitAnim);
            blendTimer = blendTime;
            onBlendComplete = onComplete;
        }
    }
}
