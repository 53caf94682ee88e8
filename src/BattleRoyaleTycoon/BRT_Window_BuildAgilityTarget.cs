/*
 * Window for an Agility Target building. It turns on all four BRT_Window_BuildBuilding features
 * (workers, guests, cost, weapon type) and forwards its static calls to the instance set in Awake.
 */
namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildAgilityTarget : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildAgilityTarget instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, true);
        }

        public static void Show_Static(AgilityTarget.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(AgilityTarget.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
