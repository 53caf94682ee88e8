/*
 * Wraps a worker pair: logicWorker handles movement, animation and the scene object, and worker
 * holds the game-side state. Each method forwards to one or both of them, and FireWorker also
 * removes this wrapper's raid handlers.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {
    public partial class IWorker_Class : IWorker {

        /// <summary>
        /// Both halves are set idle, so the moving object and the worker state agree.
        /// </summary>
        public void SetIdle() {
            logicWorker.SetIdle();
            worker.SetIdle();
        }

        /// <summary>
        /// The worker state is fired right away, but the scene object is destroyed only once it has
        /// walked to (500, -30).
        /// </summary>
        public void FireWorker() {
            worker.FireWorker();
            logicWorker.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Worker.State.Idle, () => {
                logicWorker.DestroyParent();
            });

            // Unhooking the raid handlers stops a fired worker from reacting to later raid start
            // and end events.
            Raid.OnRaidStart -= Raid_OnRaidStart;
            Raid.OnRaidEnd -= Raid_OnRaidEnd;
        }

        /// <summary>
        /// The caller's callback receives the Worker only after the walk to the building entry,
        /// with the construction sub-animation, has finished.
        /// </summary>
        public void BuildConstructionArea(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea constructionArea, Action<Worker> OnArrivedAtConstructionArea) {
            logicWorker.MoveTo(constructionArea.infoBuilding.GetEntryPosition(), constructionArea.infoBuilding, new V_ObjectLogic_NinjaTycoon_Worker.SubAnimation.ConstructionArea(), () => {
                OnArrivedAtConstructionArea(worker);
            });
        }

        public void GoToActivityBuilding() {
            V_ObjectInfo_NinjaTycoon_Building activityBuilding = worker.GetActivityBuilding();
            GoToActivityBuilding(activityBuilding);
        }

        /// <summary>
        /// With a null building the worker does not move; otherwise it walks to the entry with no
        /// arrival callback.
        /// </summary>
        private void GoToActivityBuilding(V_ObjectInfo_NinjaTycoon_Building activityBuilding) {
            if (activityBuilding != null) {
                logicWorker.MoveTo(activityBuilding.GetEntryPosition(), activityBuilding, (Action)null);
            }
        }

        public bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
            return logicWorker.IsDoingBuildingAnimation(infoBuilding);
        }

        public void TeleportTo(Vector3 position) {
            logicWorker.TeleportTo(position);
        }

        public Vector3 GetPosition() {
            return logicWorker.parentObject.GetPosition();
        }

    }
}
