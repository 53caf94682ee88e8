/*
 * Declares shared NinjaTycoon types: a contract for controlling workers and the set of game speed
 * states.
 */
using UnityEngine;
using System;
using NodePathfinding;

public static partial class NinjaTycoon {

    /// <summary>
    /// Contract for worker control; BuildConstructionArea takes a callback that receives the Worker
    /// once it reaches the construction area.
    /// </summary>
    public interface IWorker {
        void SetActivityBuilding(V_ObjectInfo_NinjaTycoon_Building building);
        void SetIdle();
        void FireWorker();
        void BuildConstructionArea(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea constructionArea, System.Action<Worker> OnArrivedAtConstructionArea);
        void GoToActivityBuilding();
        bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding);
        void TeleportTo(Vector3 position);

        Vector3 GetPosition();
    }

    /// <summary>
    /// The raid states repeat the three running speeds; Paused has no raid form.
    /// </summary>
    public enum TimeState {
        Normal, Paused, Fast, SuperFast, 
        Raid_Normal, Raid_Fast, Raid_SuperFast,
    }
}
