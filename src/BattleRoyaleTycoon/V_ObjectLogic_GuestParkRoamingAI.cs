/*
 * Runs a guest's roaming loop inside the park. The guest starts in WaitingToMove, picks a roam
 * point snapped to the nearest valid grid position and walks there; the walker's callback then
 * puts it into Idle. Each time the randomized idle cooldown fires in Idle, the guest leaves the
 * park if its energy is used up. Otherwise it checks its needs in priority order and hands itself
 * to the first building whose queue accepts it, destroying this AI. If no building accepts it, it
 * roams again. Walking does nothing by itself; state changes come from the walker callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using V_AnimationSystem;

namespace BattleRoyaleTycoon {
    public class V_ObjectLogic_GuestParkRoamingAI : V_IObjectActiveLogic {

        private enum State {
            WaitingToMove,
            Idle, 
            Walking,
        }

        private V_Object parentObject;
        private V_ObjectWalkerAnimated objectWalkerAnimated;
        private V_AnimationSystem.V_UnitAnimation unitAnimation;
        private Guest guest;

        private State state;
        /// <summary>
        /// Each guest gets its own idle length, between 1.5 and 4, drawn once at construction, so
        /// guests do not all act in the same frame.
        /// </summary>
        private V_ICooldown_Class idleCooldown;

        public int health = 100;
        /// <summary>
        /// Each delegate is created once and reused by every MoveTo or LeavePark call; both ignore
        /// the arrival position.
        /// </summary>
        private Action<Vector3> setIdleOnArrived, leaveParkOnArrived;

        public V_ObjectLogic_GuestParkRoamingAI(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Guest guest) {
            this.parentObject = parentObject;
            this.objectWalkerAnimated = objectWalkerAnimated;
            this.unitAnimation = unitAnimation;
            this.guest = guest;

            idleCooldown = new V_ICooldown_Class(UnityEngine.Random.Range(1.5f, 4), true);

            setIdleOnArrived = delegate (Vector3 vec) { SetIdle(); };
            leaveParkOnArrived = delegate (Vector3 vec) { this.guest.LeavePark(); };

            // The guest idles facing (0, -1) until the first Update, which sees WaitingToMove and
            // starts a roam.
            objectWalkerAnimated.PlayAnimIdleForced(new Vector3(0, -1));
            state = State.WaitingToMove;
        }

        public V_Object GetParentObject() {
            return parentObject;
        }

        public void Update(float deltaTime) {
            switch (state) {
                case State.WaitingToMove:
                    Vector3 position = Park.GetRoamPosition(GetPosition());
                    // Requires Park.pathfinding to be a GridPathfinding, because the cast result
                    // is used without a null check.
                    position = (Park.pathfinding as GridPathfindingSystem.GridPathfinding).GetClosestValidPosition(position);

                    // MoveTo switches the state to Walking, so this case runs only once for each
                    // new destination.
                    MoveTo(position);
                    break;

                case State.Idle:
                    // Decisions are made only when TryUpdateAutoReset returns true; on other
                    // frames an idle guest just stands.
                    if (idleCooldown.TryUpdateAutoReset(deltaTime)) {
                        // Zero or negative energy outranks every other need: the guest walks out,
                        // and break ends this case without checking any building.
                        if (guest.needs.energyNeed.amount <= 0) {
                            LeavePark();
                            break;
                        }
                        
                        List<Guest.Need> needPriorityList = guest.needs.GetNeedPriorityList();
                        // The first need in priority order whose building can take the guest wins.
                        // A need with no building is reported and the next need is tried; a
                        // building with a full queue is skipped without a report.
                        foreach (Guest.Need need in needPriorityList) {
                            switch (need.type) {
                                default:
                                // The default label shares the Hunger branch, so any other need
                                // type also looks for a building through GetBestNeedBuilding.
                                case Guest.Need.Type.Hunger:
                                    BaseBuildingComplete buildingHunger = guest.GetBestNeedBuilding(need.type);
                                    if (buildingHunger == null) {
                                        guest.GuestCannotFindBuildingToSolveNeed(need.type);
                                    }
                                    
                                    if (buildingHunger != null && buildingHunger.CanGuestEnterQueue()) {
                                        // The return right after the guest is queued stops this
                                        // instance from issuing any further roam move.
                                        guest.DestroyGuestParkRoamingAI();
                                        buildingHunger.AddGuestToQueue(guest);
                                        return;
                                    }
                                    break;
                                case Guest.Need.Type.Thirst:
                                    BaseBuildingComplete buildingThirst = guest.GetBestNeedBuilding(need.type);
                                    if (buildingThirst == null) {
                                        guest.GuestCannotFindBuildingToSolveNeed(need.type);
                                    }

                                    if (buildingThirst != null && buildingThirst.CanGuestEnterQueue()) {
                                        guest.DestroyGuestParkRoamingAI();
                                        buildingThirst.AddGuestToQueue(guest);
                                        return;
                                    }
                                    break;
                                case Guest.Need.Type.Bladder:
                                    BaseBuildingComplete buildingBladder = guest.GetBestNeedBuilding(need.type);
                                    if (buildingBladder == null) {
                                        guest.GuestCannotFindBuildingToSolveNeed(need.type);
                                    }

                                    if (buildingBladder != null && buildingBladder.CanGuestEnterQueue()) {
                                        guest.DestroyGuestParkRoamingAI();
                                        buildingBladder.AddGuestToQueue(guest);
                                        return;
                                    }
                            break;
                                case Guest.Need.Type.Excitement:
                                    // Excitement uses its own building lookup instead of the
                                    // need-type lookup used by the other branches.
                                    BaseBuildingComplete buildingExcitement = guest.GetBestExcitementBuilding();
                                    if (buildingExcitement == null) {
                                        guest.GuestCannotFindBuildingToSolveNeed(need.type);
                                    }
                                    if (buildingExcitement != null && buildingExcitement.CanGuestEnterQueue()) {
                                        guest.DestroyGuestParkRoamingAI();
                                        buildingExcitement.AddGuestToQueue(guest);
                                        return;
                                    }
                                    break;
                            } 
                        }


                        // No building could take the guest, so it roams again; MoveTo immediately
                        // moves the state on to Walking.
                        state = State.WaitingToMove;
                        position = Park.GetRoamPosition(GetPosition());
                        position = (Park.pathfinding as GridPathfindingSystem.GridPathfinding).GetClosestValidPosition(position);

                        MoveTo(position);
                    }
                    break;

                case State.Walking:
                    break;
            }
        }

        public void UpdateAsSuperLogicActive(float deltaTime) {
            Update(deltaTime);
        }

        public void UpdateAsSuperLogicInactive(float deltaTime) {
            // Not Implemented
        }

        public Vector3 GetPosition() {
            return parentObject.GetPosition();
        }

        private void SetIdle() {
            state = State.Idle;
            idleCooldown.ResetCooldown();
        }

        public void MoveTo(Vector3 newPosition) {
            try {
                state = State.Walking;
                // The same delegate goes into both callback slots, so either callback from the
                // walker brings the guest back to Idle; a path exception is logged, wrapped with a
                // "Failed to find Path" message.
                objectWalkerAnimated.MoveTo(newPosition, 3f, null, setIdleOnArrived, setIdleOnArrived);
            } catch (System.Exception exception) {
                UnityEngine.Debug.LogException(new Exception("Failed to find Path", exception));
            }
        }

        public void LeavePark() {
            state = State.Walking;
            guest.GoingToLeavePark();
            // The guest is told it is leaving before it walks, and the arrival callback then
            // removes it through guest.LeavePark; unlike MoveTo, this call is not wrapped in a try
            // block.
            objectWalkerAnimated.MoveTo(Park.GetGuestLeavePosition(), 3f, null, leaveParkOnArrived, leaveParkOnArrived);
        }

    }
}
