namespace BattleRoyaleTycoon {
    public class BRT_Window_BuildTargetPractice : BRT_Window_BuildBuilding {

        private static BRT_Window_BuildTargetPractice instance;

        private void Awake() {
            instance = this;
            Setup(true, true, true, true);
        }

        public static void Show_Static(TargetPractice.BuildingComplete buildingComplete) {
            instance.Show(buildingComplete);
        }

        public static bool IsVisible_Static(TargetPractice.BuildingComplete buildingComplete) {
            return instance.IsVisible(buildingComplete);
        }
    }
}
