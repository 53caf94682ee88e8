/*
 * Declares the set of actions a ninja object must support: missions, training, inspiring, hospital
 * visits, securing a region, joining reinforcements, firing, and movement or position queries. It
 * also lets callers reach the ninja's logic object and ask whether it is playing a building
 * animation.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {
    public interface INinja {
        void SetIdle();
        void BeginMission(Mission mission, Action OnBeginMission);
        void FinishMission();
        void SetInspiring(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire inspireBuilding);
        void StopInspiring();
        void BeginTraining(SkillTrainer skillTrainer, SkillTraining skillTraining, Action OnBeginTraining);
        void StopTraining();
        void StopMoving();
        void Fire();
        void SecureRegion(Regions.Single region);
        void SendToReinforcements();

        bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding);

        V_ObjectLogic_NinjaTycoon_Ninja GetLogicNinja();
        void TeleportTo(Vector3 pos);
        Vector3 GetPosition();
        void GoToMissionPosition();
        void GoToHospital(V_ObjectInfo_NinjaTycoon_Building infoBuilding);
    }
}
