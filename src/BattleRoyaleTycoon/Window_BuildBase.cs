using UnityEngine;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// Base of the building windows: adds workers to the shown building, and places its entrance,
    /// exit and removals where the mouse points on the park grid.
    /// </summary>
    public abstract class Window_BuildBase : MonoBehaviour, BuildingGhost.IGhostCaller {

        protected BaseBuildingComplete baseBuildingComplete;
        protected BuildingObject.Dir buildingDir = BuildingObject.Dir.Down;

        public BuildingObject.Dir GetBuildingDir() {
            return buildingDir;
        }

        /// <summary>
        /// A click over the UI is not a click on the park.
        /// </summary>
        public bool IsPointerValid() {
            return !UICanvas.IsPointerOverGameObject();
        }

        private Vector3 GetMouseQuadrantWorldPosition() {
            return buildingManager.GetBuildingWorldPositionSnapToQuadrant(UtilsClass.GetMouseWorldPosition());
        }

        /// <summary>
        /// With addWaitingQueue the new entrance gets a waiting queue, joined to the park's queue
        /// paths in front of it.
        /// </summary>
        public bool TryPlaceEntrance(bool addWaitingQueue) {
            if (!Input.GetMouseButtonDown(0) || !IsPointerValid()) return false;
            Vector3 position = GetMouseQuadrantWorldPosition();
            if (!baseBuildingComplete.CanPlaceEntranceBuildingObject(position, buildingDir)) return false;

            Vector3 entrancePosition = baseBuildingComplete.SetEntrancePosition(position, buildingDir);
            if (addWaitingQueue) {
                WaitingQueue waitingQueue = new WaitingQueue(entrancePosition);
                baseBuildingComplete.SetWaitingQueue(waitingQueue);
                Vector3 entranceBuildingPosition = baseBuildingComplete.GetBaseBuildingManager().GetEntranceBuildingObject().GetPosition();
                waitingQueueManager.AddWaitingQueue(waitingQueue, buildingManager.GetBuildingQuadrantPosition(entranceBuildingPosition), buildingDir);
                // The first queue piece is laid on the 2x2 block in front of the entrance, so
                // guests can line up at once.
                MyUtils.PosXY_Int lowerLeft = new MyUtils.PosXY_Int(int.MaxValue, int.MaxValue);
                foreach (MyUtils.PosXY_Int queuePosition in waitingQueueManager.GetWaitingQueueConnectionGroupWithWaitingQueue(waitingQueue).startingWaitingQueueConnection.GetDoubleSizePositionList()) {
                    lowerLeft = new MyUtils.PosXY_Int(Mathf.Min(lowerLeft.x, queuePosition.x), Mathf.Min(lowerLeft.y, queuePosition.y));
                }
                parkPlacedObjectHandler.TryAddWaitingQueue(lowerLeft);
            }
            return true;
        }

        public bool TryPlaceExit() {
            if (!Input.GetMouseButtonDown(0) || !IsPointerValid()) return false;
            Vector3 position = GetMouseQuadrantWorldPosition();
            if (!baseBuildingComplete.CanPlaceExitBuildingObject(position, buildingDir)) return false;

            baseBuildingComplete.SetExitPosition(position, buildingDir);
            return true;
        }

        /// <summary>
        /// When the building has room: takes a free worker, or hires one when the bank can pay for it.
        /// </summary>
        protected void AddWorker() {
            if (!baseBuildingComplete.CanAddWorker()) return;
            if (Park.workerManager.GetWorkerAvailableToWork() == null) {
                if (!Bank.TrySpendGoldCost(Worker.GetWorkerCost())) return;
                Park.workerManager.CreateWorker();
            }
            Park.workerManager.AddAnyWorkerToBuilding(baseBuildingComplete);
        }

        public bool TryRemoveBuilding() {
            if (!Input.GetMouseButtonDown(0) || !IsPointerValid()) return false;
            baseBuildingComplete.RemoveBuilding(baseBuildingComplete.GetBuildingQuadrantPosition(GetMouseQuadrantWorldPosition()));
            return true;
        }
    }
}
