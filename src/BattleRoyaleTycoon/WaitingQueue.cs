using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// The line of guests waiting at a building's entrance, the front position. Guest i stands on
    /// position i of the list, position 0 being next to the front; guests join at the end and
    /// are taken out at the front by the building.
    /// </summary>
    public class WaitingQueue {

        public enum Dir {
            Up,
            Down,
            Left,
            Right,
        }

        public event EventHandler<GuestEventArgs> OnAddedGuest;
        public event EventHandler<GuestEventArgs> OnGuestEnteredQueue;
        public event EventHandler<GuestEventArgs> OnKickedOutGuest;
        public event EventHandler OnGuestArrivedAtFrontOfQueue;

        private Vector3 frontPosition;
        private List<Vector3> positionList;
        private List<QueueGuest> queueGuestList;

        public WaitingQueue(Vector3 frontPosition) {
            this.frontPosition = frontPosition;
            positionList = new List<Vector3>();
            queueGuestList = new List<QueueGuest>();
        }

        public Vector3 GetFrontPosition() {
            return frontPosition;
        }

        /// <summary>
        /// Where guests walking to the queue get in: its last position.
        /// </summary>
        public Vector3 GetEntrancePosition() {
            return positionList.Count > 0 ? positionList[positionList.Count - 1] : frontPosition;
        }

        public void AddPosition(Vector3 position) {
            positionList.Add(position);
            MoveAllGuestsToPosition();
        }

        /// <summary>
        /// The positions ordered from the front to the end.
        /// </summary>
        public void SetPositionList(List<Vector3> positionList) {
            this.positionList = positionList;
            MoveAllGuestsToPosition();
        }

        public int GetWaitingQueueGuestAmount() {
            return queueGuestList.Count;
        }

        public bool CanAddGuest() {
            return queueGuestList.Count < positionList.Count;
        }

        /// <summary>
        /// The guest walks to the first free position. The guest has entered the queue once there.
        /// </summary>
        public void AddGuest(Guest guest) {
            QueueGuest queueGuest = new QueueGuest { guest = guest };
            queueGuestList.Add(queueGuest);
            guest.AddAILogic(queueGuest);
            guest.GetVObject().OnDestroySelf += (object sender, EventArgs e) => {
                if (queueGuestList.Remove(queueGuest)) MoveAllGuestsToPosition();
            };
            OnAddedGuest?.Invoke(this, new GuestEventArgs { guest = guest });
            MoveGuest(queueGuest, queueGuestList.Count - 1);
        }

        /// <summary>
        /// Takes the first guest out of the queue once it stands at the front; null otherwise.
        /// The others stay until MoveAllGuestsToPosition.
        /// </summary>
        public Guest GetFirstInQueue() {
            if (queueGuestList.Count == 0 || !queueGuestList[0].arrived) return null;
            QueueGuest queueGuest = queueGuestList[0];
            queueGuestList.RemoveAt(0);
            queueGuest.guest.RemoveAILogic(queueGuest);
            return queueGuest.guest;
        }

        public void MoveAllGuestsToPosition() {
            for (int i = 0; i < queueGuestList.Count; i++) {
                MoveGuest(queueGuestList[i], i);
            }
        }

        /// <summary>
        /// Every guest leaves the queue and goes back to roaming.
        /// </summary>
        public void KickAllGuests() {
            List<QueueGuest> kickedList = queueGuestList;
            queueGuestList = new List<QueueGuest>();
            foreach (QueueGuest queueGuest in kickedList) {
                queueGuest.guest.RemoveAILogic(queueGuest);
                OnKickedOutGuest?.Invoke(this, new GuestEventArgs { guest = queueGuest.guest });
            }
        }

        /// <summary>
        /// Seconds the guests now in the queue have waited since entering it, added up.
        /// </summary>
        public float GetCurrentTotalWaitTime() {
            float totalWaitTime = 0f;
            foreach (QueueGuest queueGuest in queueGuestList) {
                totalWaitTime += queueGuest.waitTime;
            }
            return totalWaitTime;
        }

        public float GetAverageWaitTime() {
            return queueGuestList.Count == 0 ? 0f : GetCurrentTotalWaitTime() / queueGuestList.Count;
        }

        private Vector3 GetGuestPosition(int index) {
            return index < positionList.Count ? positionList[index] : GetEntrancePosition();
        }

        private void MoveGuest(QueueGuest queueGuest, int index) {
            Vector3 position = GetGuestPosition(index);
            if (queueGuest.arrived && queueGuest.position == position) return;
            queueGuest.arrived = false;
            queueGuest.position = position;
            queueGuest.guest.GetVObject().GetLogic<V_ObjectWalkerAnimated>().MoveTo(position, 1f, null, (Vector3 arrivedPosition) => GuestArrived(queueGuest), null);
        }

        private void GuestArrived(QueueGuest queueGuest) {
            if (!queueGuestList.Contains(queueGuest)) return;
            queueGuest.arrived = true;
            if (!queueGuest.entered) {
                queueGuest.entered = true;
                OnGuestEnteredQueue?.Invoke(this, new GuestEventArgs { guest = queueGuest.guest });
            }
            if (queueGuestList.Count > 0 && queueGuestList[0] == queueGuest) {
                OnGuestArrivedAtFrontOfQueue?.Invoke(this, EventArgs.Empty);
            }
        }

        [Serializable]
        private struct SaveObject {
            public Vector3 frontPosition;
            public List<Vector3> positionList;
        }

        /// <summary>
        /// Only the positions are saved; the guests are not.
        /// </summary>
        public string Save() {
            return JsonUtility.ToJson(new SaveObject { frontPosition = frontPosition, positionList = positionList });
        }

        public static WaitingQueue Load_Static(string saveJson) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            WaitingQueue waitingQueue = new WaitingQueue(saveObject.frontPosition);
            waitingQueue.positionList = saveObject.positionList;
            return waitingQueue;
        }



        /// <summary>
        /// The guest's AI while it is in the queue: it counts the time waited once the guest has
        /// entered.
        /// </summary>
        private class QueueGuest : V_IObjectActiveLogic {
            public Guest guest;
            public Vector3 position;
            public bool arrived;
            public bool entered;
            public float waitTime;

            public void Update(float deltaTime) {
                if (entered) waitTime += deltaTime;
            }

            public void UpdateAsSuperLogicActive(float deltaTime) {
                Update(deltaTime);
            }

            public void UpdateAsSuperLogicInactive(float deltaTime) {
                Update(deltaTime);
            }
        }
    }
}
