/*
 * The Shooting Range's build window behind static calls: Awake keeps the instance and calls the
 * base Setup with all four flags true, and both static methods forward to that instance.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildShootingRange : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildShootingRange instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, true);
        }

        public static void Show_Static(ShootingRange.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(ShootingRange.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
