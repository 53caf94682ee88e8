/*
 * Defines a duel building whose logic takes one worker and up to two guests, answers the
 * excitement need and overrides the service time to 10. Its nested BuildingComplete ties the
 * DuelShowdown building type to a new DuelShowdown logic and saves or loads every building of that
 * type.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Two guests duel with the building's weapon type
     * */
    public class DuelShowdown : BuildingLogic {

        public DuelShowdown() : base(1200) { }

        public override int GetWorkerCountMax() => 1;
        public override int GetGuestCountMax() => 2;
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Excitement;
        protected override float GetServiceTime() => 10f;

        public class BuildingComplete : BuildingCompleteBase {

            /// <summary>
            /// Unlike the kiosks, this passes true as the last base argument.
            /// </summary>
            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.DuelShowdown, lowerLeftPosition, upperRightPosition, new DuelShowdown(), true) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.DuelShowdown);
            /// <summary>
            /// Create is the factory LoadAll gets, as the constructor is private.
            /// </summary>
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
