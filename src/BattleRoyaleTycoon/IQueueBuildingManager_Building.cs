/*
 * Declares the building contract the queue manager drives, joining guest receiving with building
 * logic, plus event args carrying a guest or completed base building.
 */
using System;
using static BattleRoyaleTycoon.Park;
using static BattleRoyaleTycoon.Park.BuildingsHandler;

namespace BattleRoyaleTycoon {

    public interface IQueueBuildingManager_Building : IReceiveGuests, IBuildingLogic {
    }

    public class GuestEventArgs : EventArgs {
        public Guest guest;
    }

    public class BaseBuildingCompleteEventArgs : EventArgs {
        public BaseBuildingComplete baseBuildingComplete;
    }
}
