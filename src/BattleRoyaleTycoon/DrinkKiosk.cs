/*
 * Defines a kiosk whose logic admits one worker and one guest at a time and answers the thirst
 * need. Its nested BuildingComplete ties the DrinkKiosk building type to a new DrinkKiosk logic
 * and saves or loads all buildings of that type through the base class.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Sells drinks: fills the guest's thirst
     * */
    public class DrinkKiosk : BuildingLogic {

        public DrinkKiosk() : base(300) { }

        public override int GetWorkerCountMax() => 1;
        public override int GetGuestCountMax() => 1;
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Thirst;

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.DrinkKiosk, lowerLeftPosition, upperRightPosition, new DrinkKiosk(), false) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.DrinkKiosk);
            /// <summary>
            /// LoadAll is handed Create, the only way to build one outside the class since the
            /// constructor is private.
            /// </summary>
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
