/*
 * The Laboratory's build window behind static calls: Awake keeps the instance and calls the base
 * Setup with only the first flag true, and both static methods forward to it.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildLaboratory : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildLaboratory instance;

        private void Awake() {
            instance = this;
            Setup(true, false, false, false);
        }

        public static void Show_Static(Laboratory.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(Laboratory.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
