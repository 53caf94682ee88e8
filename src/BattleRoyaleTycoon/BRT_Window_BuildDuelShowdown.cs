/*
 * The Duel Showdown's build window behind static calls: Awake keeps the instance and calls the
 * base Setup with all four flags true, and both static methods forward to that instance.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildDuelShowdown : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildDuelShowdown instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, true);
        }

        public static void Show_Static(DuelShowdown.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(DuelShowdown.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
