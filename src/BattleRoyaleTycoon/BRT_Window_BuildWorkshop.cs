namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildWorkshop : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildWorkshop instance;

        private void Awake() {
            instance = this;
            Setup(true, false, false, false);
        }

        public static void Show_Static(Workshop.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(Workshop.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
