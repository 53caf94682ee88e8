/*
 * The bathroom building: no workers, two guests at a time, 100 gold per visit, five seconds of
 * service, and a full refill of the bladder need. Its BuildingComplete builds the shared building
 * base with no weapon type, and saves and loads every bathroom through the base's helpers.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Fills the guest's bladder need
     * */
    public class Bathroom : BuildingLogic {

        public Bathroom() : base(100) { }

        public override int GetWorkerCountMax() => 0;
        public override int GetGuestCountMax() => 2;
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Bladder;
        protected override float GetServiceTime() => 5f;

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.Bathroom, lowerLeftPosition, upperRightPosition, new Bathroom(), false) { }

            /// <summary>
            /// This is the only way to make a bathroom. The base constructor registers it with the
            /// park.
            /// </summary>
            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.Bathroom);
            /// <summary>
            /// LoadAll re-creates each bathroom through Create and then restores its saved state.
            /// </summary>
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
