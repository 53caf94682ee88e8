using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {
    public interface IHasEntranceAndExitPositions {
        void SetEntrancePosition(Vector3 vec);
        void SetExitPosition(Vector3 vec);
    }

    public interface IHasExternalWalls {
        List<MyUtils.PosXY_Int> GetExternalWallPositionList();
    }

    public interface IHasParkItem {
        Park.Item GetParkItem();
    }

    public interface IHasWaitingQueue {
        WaitingQueue GetWaitingQueue();
        void SetWaitingQueue(WaitingQueue waitingQueue);
    }

    /// <summary>
    /// Anything guests can enter. Check CanAddGuest before calling AddGuest.
    /// </summary>
    public interface IReceiveGuests {
        /// <summary>
        /// Raised when room frees up, so guests that were turned away can try again.
        /// </summary>
        event EventHandler OnCanReceiveGuests;
        event EventHandler<GuestEventArgs> OnGuestLeft;

        bool CanAddGuest();
        void AddGuest(Guest guest);
    }

    /// <summary>
    /// A building that takes workers into a queue.
    /// </summary>
    public interface IWorkerHolder {

        /// <summary>
        /// NeedsWorker asks whether the building wants staff. CanAddWorker asks whether there is
        /// queue space. Both can differ.
        /// </summary>
        bool NeedsWorker();

        /// <summary> If there is room for a worker in a queue </summary>
        bool CanAddWorker();

        void AddWorker(Worker worker);

        void RemoveWorker(Worker worker);

        /// <summary> Is a worker in the IWorkerHolders queue </summary>
        bool IsWorkerAvailable(Worker worker);

        /// <summary> Current worker amount in the IWorkerHolders queue </summary>
        int GetWorkerAmount();

        /// <summary>
        /// Returns false and gives no usable worker when the queue is empty.
        /// </summary>
        bool TryRemoveAnyWorker(out Worker worker);
    }
}
