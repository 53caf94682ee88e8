using UnityEngine;
using V_AnimationSystem;

/// <summary>
/// Advances the skeleton's animation every update, whichever logic holds the super logic.
/// </summary>
public class V_ObjectLogic_SkeletonUpdater : V_IObjectActiveLogic {

    private V_UnitSkeleton unitSkeleton;

    public V_ObjectLogic_SkeletonUpdater(V_UnitSkeleton unitSkeleton) {
        this.unitSkeleton = unitSkeleton;
    }

    public void Update(float deltaTime) {
        unitSkeleton.Update(deltaTime);
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }
}
