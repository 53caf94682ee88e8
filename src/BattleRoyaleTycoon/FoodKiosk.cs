/*
 * Defines a kiosk whose logic admits one worker and one guest at a time and answers the hunger
 * need. Its nested BuildingComplete ties the FoodKiosk building type to a new FoodKiosk logic and
 * saves or loads every building of that type.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Sells food: fills the guest's hunger
     * */
    public class FoodKiosk : BuildingLogic {

        public FoodKiosk() : base(500) { }

        public override int GetWorkerCountMax() => 1;
        public override int GetGuestCountMax() => 1;
        /// <summary>
        /// No service time override, so the base class's value applies.
        /// </summary>
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Hunger;

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.FoodKiosk, lowerLeftPosition, upperRightPosition, new FoodKiosk(), false) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.FoodKiosk);
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
