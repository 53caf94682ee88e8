/*
 * Window for a Bathroom building: it shows guests and cost but has no workers or weapon type, and
 * its static calls go to the instance set in Awake.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildBathroom : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildBathroom instance;

        private void Awake() {
            instance = this;
            Setup(false, true, true, false);
        }

        public static void Show_Static(Bathroom.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(Bathroom.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
