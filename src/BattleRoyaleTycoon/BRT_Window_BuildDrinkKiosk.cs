/*
 * A static front for the drink kiosk's build window: Awake stores the one instance and runs the
 * base Setup, and both static calls forward to that instance, so Awake must run first.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildDrinkKiosk : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildDrinkKiosk instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, false);
        }

        public static void Show_Static(DrinkKiosk.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(DrinkKiosk.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
