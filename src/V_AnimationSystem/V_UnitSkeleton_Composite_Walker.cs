using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// Puts the walk or idle animation facing a direction on some body parts only, so other parts
    /// can play something else.
    /// </summary>
    public class V_UnitSkeleton_Composite_Walker {

        private V_UnitSkeleton unitSkeleton;
        private UnitAnimType walkAnimType;
        private UnitAnimType idleAnimType;
        private string[] bodyPartNameArr;
        private UnitAnim activeAnim;

        public V_UnitSkeleton_Composite_Walker(V_Object parentObject, V_UnitSkeleton unitSkeleton, UnitAnimType walkAnimType, UnitAnimType idleAnimType, string[] bodyPartNameArr) {
            this.unitSkeleton = unitSkeleton;
            this.walkAnimType = walkAnimType;
            this.idleAnimType = idleAnimType;
            this.bodyPartNameArr = bodyPartNameArr;
        }

        /// <summary>
        /// The parts are replaced only when the animation changes, so it keeps playing while the
        /// same one is asked for.
        /// </summary>
        public void UpdateBodyParts(bool isWalking, Vector3 dir) {
            UnitAnim unitAnim = (isWalking ? walkAnimType : idleAnimType).GetUnitAnim(dir);
            if (unitAnim == activeAnim) return;
            activeAnim = unitAnim;
            unitSkeleton.ReplaceBodyPartSkeletonAnim(unitAnim.Clone(), bodyPartNameArr);
        }
    }
}
