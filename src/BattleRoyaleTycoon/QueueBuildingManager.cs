/*
 * Links an optional waiting queue to a building. When the building signals it can take guests, or
 * a guest reaches the front of the queue, the manager hands the guest from GetFirstInQueue to the
 * building and repositions the rest of the queue. Building and queue activity is re-raised as the
 * manager's own events. Only the queue is persisted: Save stores its JSON, and Load rebuilds it
 * with WaitingQueue.Load_Static and rewires its event through SetWaitingQueue. Static helpers draw
 * a translucent background and build a pathfinding grid between two corners.
 */
using System;
using System.Collections;
using static BattleRoyaleTycoon.Park;
using static BattleRoyaleTycoon.Park.BuildingsHandler;
using UnityEngine;
using GridPathfindingSystem;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {

    public class QueueBuildingManager : IQueueBuildingManager, IHasWaitingQueue {

        public event EventHandler OnLoad;
        public event EventHandler OnSetWaitingQueue;

        public event EventHandler<GuestEventArgs> OnAddedGuestToQueue;
        public event EventHandler<GuestEventArgs> OnAddedGuestToBuilding;
        public event EventHandler<GuestEventArgs> OnLeftGuestFromBuilding;

        protected WaitingQueue waitingQueue;
        protected IQueueBuildingManager_Building building;

        public QueueBuildingManager(WaitingQueue waitingQueue, IQueueBuildingManager_Building building) {
            this.waitingQueue = waitingQueue;
            this.building = building;

            // Either signal runs SendFirstGuestInQueueToBuilding, so guests advance on events
            // rather than by polling.
            building.OnCanReceiveGuests += new EventHandler(Building_OnCanReceiveGuests);
            building.OnGuestLeft += Building_OnGuestLeft;

            // The queue may start as null and be attached later through SetWaitingQueue or Load.
            if (waitingQueue != null) {
                waitingQueue.OnGuestArrivedAtFrontOfQueue += WaitingQueue_OnGuestArrivedAtFrontOfQueue;
            }
        }

        /// <summary>
        /// Relays the building's guest-left event with the original sender, so listeners only need
        /// to subscribe to the manager.
        /// </summary>
        private void Building_OnGuestLeft(object sender, GuestEventArgs e) {
            OnLeftGuestFromBuilding?.Invoke(sender, e);
        }

        // Save and Load ===========================================================
        private SaveObject GetSaveObject() {
            // A missing queue is saved as an empty string, which Load reads as "no queue" and
            // skips.
            return new SaveObject {
                waitingQueueSave = waitingQueue == null ? string.Empty : waitingQueue.Save(),
            };
        }

        public string Save() {
            SaveObject saveObject = GetSaveObject();

            return JsonUtility.ToJson(saveObject);
        }

        public void Load(string saveJson) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            // Only a non-empty save rebuilds a queue; if one is already attached, SetWaitingQueue
            // logs an error and unsubscribes it first.
            if (saveObject.waitingQueueSave != string.Empty) {
                WaitingQueue waitingQueue = WaitingQueue.Load_Static(saveObject.waitingQueueSave);
                SetWaitingQueue(waitingQueue);
            }

            // Raised after any queue restoration, including when no queue was saved.
            OnLoad?.Invoke(this, EventArgs.Empty);
        }

        // Utils ===========================================================

        [Serializable]
        private struct SaveObject {
            public string waitingQueueSave;
        }
        /// <summary>
        /// Centres one sprite between the corners and sizes it to span them, black at 20% alpha;
        /// corners (0,0) and (10,4) give centre (5,2) and size (10,4).
        /// </summary>
        protected static void PrintBackground(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
            Vector3 size = upperRightPosition - lowerLeftPosition;
            World_Sprite.Create(lowerLeftPosition + size * .5f, size, Assets.i.s_White, new Color(0, 0, 0, .2f), -1000);
        }

        protected static GridPathfinding CreateGridPathfinding(float nodeSize, Vector3 lowerLeftPosition, Vector3 upperRightPosition, bool addHalfNodeSizeOffset, bool printMap) {
            Vector3 offset = Vector3.zero;
            // With nodeSize 2 both corners shift by (1,1), so grid cells line up with the queue
            // positions.
            if (addHalfNodeSizeOffset) {
                // Add half the node size to the waiting queue so it perfectly fits in the grid node
                offset = new Vector3(nodeSize, nodeSize) * .5f;
            }

            GridPathfinding gridPathfinding = new GridPathfinding(
                lowerLeftPosition + offset,
                upperRightPosition + offset,
                nodeSize
            );

            if (printMap) {
                MyUtils.PrintMap(gridPathfinding);
            }

            return gridPathfinding;
        }

        /// <summary>
        /// Removes a Queue from this building
        /// </summary>
        public void RemoveWaitingQueue(WaitingQueue waitingQueue) {
            // A mismatch is only logged; the current queue is still unsubscribed and cleared.
            if (waitingQueue != this.waitingQueue) {
                Debug.LogError("Waiting Queue does not match!");
            }
            this.waitingQueue.OnGuestArrivedAtFrontOfQueue -= WaitingQueue_OnGuestArrivedAtFrontOfQueue;
            this.waitingQueue = null;
        }

        /// <summary>
        /// Adds a waiting queue to the buildings
        /// </summary>
        public void SetWaitingQueue(WaitingQueue waitingQueue) {
            // The old queue is unsubscribed before being replaced so its front-of-queue events no
            // longer drive this building.
            if (this.waitingQueue != null) {
                Debug.LogError("Already has a waiting queue! Edit that one instead!");
                this.waitingQueue.OnGuestArrivedAtFrontOfQueue -= WaitingQueue_OnGuestArrivedAtFrontOfQueue;
            }
            this.waitingQueue = waitingQueue;
            this.waitingQueue.OnGuestArrivedAtFrontOfQueue += WaitingQueue_OnGuestArrivedAtFrontOfQueue;

            // Raised only after the new queue is stored and subscribed.
            OnSetWaitingQueue?.Invoke(this, EventArgs.Empty);
        }

        public WaitingQueue GetWaitingQueue() {
            return waitingQueue;
        }

        public IBuildingLogic GetBuildingLogic() {
            return building;
        }

        /// <summary>
        /// Sends the first guest in queue to the building if possible
        /// </summary>
        private void Building_OnCanReceiveGuests(object sender, EventArgs e) {
            SendFirstGuestInQueueToBuilding();
        }

        private void WaitingQueue_OnGuestArrivedAtFrontOfQueue(object sender, EventArgs e) {
            SendFirstGuestInQueueToBuilding();
        }

        public void SendFirstGuestInQueueToBuilding() {
            // Building has Queue
            if (waitingQueue == null) return;

            // Tracks whether a guest was actually transferred, so the queue is only repositioned
            // when its contents changed.
            bool anyChange = false;

            // Each call moves at most one guest; further guests go in when the building or queue
            // raises its event again.
            if (building.CanAddGuest()) {
                Guest guest = waitingQueue.GetFirstInQueue();
                if (guest != null) {
                    building.AddGuest(guest);
                    OnAddedGuestToBuilding?.Invoke(this, new GuestEventArgs { guest = guest });
                    anyChange = true;
                }
            }

            if (anyChange) {
                // Runs after the transfer so the guests still waiting are repositioned.
                waitingQueue.MoveAllGuestsToPosition();
            }
        }

        /// <summary>
        /// Returns true if a guest can enter a queue, but doesn't spawn the guest
        /// </summary>
        public bool CanGuestEnterQueue() {
            if (waitingQueue == null) return false;
            // False when there is no queue or the queue's CanAddGuest refuses.
            if (waitingQueue.CanAddGuest()) return true;

            return false;
        }

        /// <summary>
        /// Adds a Guest to this Building's queue
        /// </summary>
        public void AddGuestToQueue(Guest guest) {
            if (waitingQueue == null) {
                Debug.LogError("Trying to add Guest but Waiting Queue does not exist!");
            }
            waitingQueue.AddGuest(guest);
            // Raised only after the queue has taken the guest.
            OnAddedGuestToQueue?.Invoke(this, new GuestEventArgs { guest = guest });
        }

    }

}
