/*
 * Defines a park building that meets the guests' Excitement need, with at most one worker and two
 * guests and six seconds of service per guest. Its nested BuildingComplete is the only way to make
 * one, and it also saves every Agility Target to one string and loads them back.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Guests shoot moving targets with the building's weapon type
     * */
    public class AgilityTarget : BuildingLogic {

        public AgilityTarget() : base(800) { }

        public override int GetWorkerCountMax() => 1;
        public override int GetGuestCountMax() => 2;
        protected override Guest.Need.Type? GetSolvedNeedType() => Guest.Need.Type.Excitement;
        protected override float GetServiceTime() => 6f;

        public class BuildingComplete : BuildingCompleteBase {

            /// <summary>
            /// The constructor is private, so buildings are made only through Create; the 800 and
            /// the trailing true are passed on unchanged to the base constructors.
            /// </summary>
            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.AgilityTarget, lowerLeftPosition, upperRightPosition, new AgilityTarget(), true) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.AgilityTarget);
            /// <summary>
            /// Create is handed to LoadAll as the factory, so a loaded building is built the same
            /// way as a newly placed one.
            /// </summary>
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
