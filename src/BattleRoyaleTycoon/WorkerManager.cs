/*
 * Keeps the workers in the order they were created or added and hands the first available one to a
 * building that has room for it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BattleRoyaleTycoon {
    public static partial class Park {

        // Manage all workers on their jobs
        public partial class WorkerManager {

            private List<Worker> workerList;

            public WorkerManager() {
                workerList = new List<Worker>();
            }

            /// <summary>
            /// The new worker joins the list, so GetWorkerAvailableToWork can pick it and
            /// GetWorkerTotalAmount counts it.
            /// </summary>
            public Worker CreateWorker() {
                Vector3 _pos = GetWorkerSpawnPosition();
                Worker worker = Worker.Create(_pos, pathfinding);
                AddWorker(worker);
                return worker;
            }
            
            public void AddWorker(Worker worker) {
                workerList.Add(worker);
            }

            /// <summary>
            /// First available worker in list order, or null when none is available.
            /// </summary>
            public Worker GetWorkerAvailableToWork() {
                foreach (Worker worker in workerList) {
                    if (worker.IsAvailable()) {
                        return worker;
                    }
                }
                return null;
            }

            /// <summary>
            /// Does nothing unless a worker is free and the building accepts one; only then is the
            /// worker taken out of TransportManager and given to the building, and it stays in
            /// workerList either way.
            /// </summary>
            public void AddAnyWorkerToBuilding(BaseBuildingComplete baseBuildingComplete) {
                Worker worker = GetWorkerAvailableToWork();
                if (worker != null) {
                    // There is an available worker
                    if (baseBuildingComplete.CanAddWorker()) {
                        // Can add worker to building
                        TransportManager.RemoveWorker(worker);
                        baseBuildingComplete.AddWorker(worker);
                    }
                }
            }
            
            public int GetWorkerTotalAmount() {
                return workerList.Count;
            }

        }

    }
    
}
