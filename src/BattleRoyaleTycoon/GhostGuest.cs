/*
 * Wraps a simulated ghost unit that walks the park and swaps between one AI logic supplied from
 * outside and a default roaming state. The constructor builds the unit, adds its animation logic
 * and caches its pathfinding handler. AddAILogic and RemoveAILogic then keep activeAILogic in step
 * with the logic attached to the unit and call the roaming hooks on each swap; in this code those
 * hooks do nothing and return null.
 */
using UnityEngine;
using CodeMonkey;

namespace BattleRoyaleTycoon {
    public class GhostGuest {

        /// <summary>
        /// The underlying unit; every logic change and DestroySelf goes through it.
        /// </summary>
        private V_Object vObject;
        /// <summary>
        /// Holds the single AI logic attached by AddAILogic; null while the guest is roaming.
        /// </summary>
        private V_IObjectActiveLogic activeAILogic;
        private V_IPathfinding roamPathfinding;
        private V_ObjectLogic_PathfindingHandler pathfindingHandler;

        public GhostGuest(Vector3 spawnPosition, V_IPathfinding roamPathfinding) {
            this.roamPathfinding = roamPathfinding;

            // Create new ghost guest unit
            vObject = V_GameHandlerLogic_BattleRoyaleTycoon.CreateGhostUnit(spawnPosition, 30f, Assets.i.m_GuestSpriteSheet, UnitAnimTypeEnum.dBareHands_Walk, UnitAnimTypeEnum.dBareHands_Idle);

            // Puts the unit in the SimulatedGhosts update group rather than the default one.
            vObject.SetUpdateType(V_Main.UpdateType.SimulatedGhosts);
            // Connects the walker, animated walker, unit animation and skeleton logics the unit
            // already has, so movement drives the walk and idle animations passed above.
            vObject.AddActiveLogic(new V_ObjectLogic_ComplexUnitAnimation(vObject, vObject.GetLogic<V_ObjectWalkerAnimated>(), vObject.GetLogic<V_IObjectWalker>(), vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), vObject.GetLogic<V_AnimationSystem.V_UnitSkeleton>()));
            // Cached so SetActivePathfinding can switch pathfinding without looking the logic up
            // again.
            pathfindingHandler = vObject.GetLogic<V_ObjectLogic_PathfindingHandler>();
            activeAILogic = null;

            AddGuestParkRoamingAI();
        }

        public V_Object GetVObject() {
            return vObject;
        }

        public void SetActivePathfinding(V_IPathfinding pathfinding) {
            pathfindingHandler.SetActivePathfinding(pathfinding);
        }

        public void AddAILogic(V_IObjectActiveLogic activeAILogic, V_IPathfinding pathfinding) {
            // The AI logic is attached before its pathfinding is made active.
            AddAILogic(activeAILogic);
            SetActivePathfinding(pathfinding);
        }

        public void AddAILogic(V_IObjectActiveLogic activeAILogic) {
            // When AI logic is already set, this logs an error but still continues; the field is
            // overwritten and the previous logic is not removed from the unit here.
            if (this.activeAILogic != null) Debug.LogError("Guest already has AI Logic!");
            DestroyGuestParkRoamingAI();
            this.activeAILogic = activeAILogic;
            AddActiveLogic(activeAILogic);
        }

        public void RemoveAILogic(V_IObjectActiveLogic activeAILogic) {
            // A mismatch only logs an error; the field is still cleared, the passed logic is
            // removed and roaming resumes.
            if (this.activeAILogic != activeAILogic) Debug.LogError("Removing AI Logic don't match! " + this.activeAILogic + " " + activeAILogic);
            this.activeAILogic = null;
            RemoveActiveLogic(activeAILogic);
            AddGuestParkRoamingAI();
        }

        #region ActiveLogic
        private void AddActiveLogic(V_IObjectActiveLogic activeLogic) {
            vObject.AddActiveLogic(activeLogic);
        }

        private void RemoveActiveLogic(V_IObjectActiveLogic activeLogic) {
            vObject.RemoveActiveLogic(activeLogic);
        }
        #endregion

        /// <summary>
        /// Returns null and attaches nothing, so calls to it on construction and removal add no
        /// roaming logic.
        /// </summary>
        public V_ObjectLogic_GuestParkRoamingAI AddGuestParkRoamingAI() {
            return null;
        }

        public void DestroyGuestParkRoamingAI() {
        }

        public void DestroySelf() {
            vObject.DestroySelf();
        }

    }
}
