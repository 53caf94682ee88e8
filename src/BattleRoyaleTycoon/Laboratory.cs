/*
 * Defines a research building with room for up to four workers and no guests, and no need it
 * answers. Each instance subscribes to the global time tick when it is created. On every tick it
 * adds one research activity tick for each worker currently inside, so staffing directly sets
 * research speed.
 */
using UnityEngine;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /*
     * Each worker inside moves the active research on by one tick every time tick.
     * */
    public class Laboratory : BuildingLogic {

        public Laboratory() : base(0) {
            // The handler reads the worker count at each tick, not at construction, so workers who
            // arrive later count from their first tick.
            TimeTickSystem.OnTimeTick += (object sender, TimeTickSystem.OnTimeTickEventArgs e) => {
                // With 3 workers inside, each time tick adds 3 research ticks; with none, it adds
                // nothing.
                for (int i = 0; i < GetWorkerAmount(); i++) {
                    Research.AddResearchActivityTick();
                }
            };
        }

        public override int GetWorkerCountMax() => 4;
        public override int GetGuestCountMax() => 0;

        public class BuildingComplete : BuildingCompleteBase {

            private BuildingComplete(Vector3 lowerLeftPosition, Vector3 upperRightPosition) : base(BuildingsHandler.BuildingType.Laboratory, lowerLeftPosition, upperRightPosition, new Laboratory(), false) { }

            public static BuildingComplete Create(Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
                return new BuildingComplete(lowerLeftPosition, upperRightPosition);
            }

            public static string SaveAllBuildings() => SaveAll(BuildingsHandler.BuildingType.Laboratory);
            public static void LoadAllBuildings(string saveString) => LoadAll(saveString, Create);
        }
    }
}
