/*
 * A static front for the food kiosk's build window: Awake stores the instance and runs the base
 * Setup, and both static calls forward to it, so Awake must run first.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildFoodKiosk : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildFoodKiosk instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, false);
        }

        public static void Show_Static(FoodKiosk.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(FoodKiosk.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
