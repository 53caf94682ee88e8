/*
 * Lets the player pick a building from the build bar and drag out its area on the park grid. Each
 * button sets buildingType (arena buttons also set arenaGameModeType) and shows the ghost. Update
 * records the snapped cell under a left press, and on release turns the two cells into the area's
 * outer corners for TryPlaceBuilding. TryPlaceBuilding checks that the area is free, hands arenas
 * to TryPlaceArena, charges the bank, clears the tool and opens the new building's window. A right
 * click drops the tool.
 */
using UnityEngine;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;
using PosXY_Int = MyUtils.PosXY_Int;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The park's build bar: a button per building type shows its price and picks it; the mouse
    /// held from one corner of the area to the other places the building there when the area is
    /// free and the bank pays. The new building's window opens at once.
    /// </summary>
    public class BRT_Window_BuildMenu : MonoBehaviour, BuildingGhost.IGhostCaller {

        /// <summary>
        /// Each entry needs a child named "&lt;Type&gt;Btn" under this transform. Arena is not
        /// listed because its buttons go by game mode.
        /// </summary>
        private static readonly BuildingsHandler.BuildingType[] buildingTypeArray = {
            BuildingsHandler.BuildingType.FoodKiosk, BuildingsHandler.BuildingType.DrinkKiosk, BuildingsHandler.BuildingType.Bathroom,
            BuildingsHandler.BuildingType.Warehouse, BuildingsHandler.BuildingType.Workshop, BuildingsHandler.BuildingType.Laboratory,
            BuildingsHandler.BuildingType.ShootingRange, BuildingsHandler.BuildingType.TargetPractice, BuildingsHandler.BuildingType.AgilityTarget,
            BuildingsHandler.BuildingType.DuelShowdown,
        };

        /// <summary>
        /// The picked tool. While it is null, Update only refreshes the research-locked buttons.
        /// </summary>
        private BuildingsHandler.BuildingType? buildingType;
        /// <summary>
        /// Read only when buildingType is Arena. It is set by the last arena button clicked.
        /// </summary>
        private Arena.GameMode.Type arenaGameModeType;
        /// <summary>
        /// Snapped cell where the left button went down outside the UI. It is null while no drag is
        /// in progress.
        /// </summary>
        private Vector3? dragStartPosition;

        private void Awake() {
            foreach (BuildingsHandler.BuildingType type in buildingTypeArray) {
                Button_UI button = transform.Find(type + "Btn").GetComponent<Button_UI>();
                // The lambda captures the foreach variable, and since C# 5 each pass has its own
                // copy, so each button keeps its own type.
                button.ClickFunc = () => {
                    buildingType = type;
                    // The ghost stays one cell in size, whatever area is later dragged.
                    BuildingGhost.Show(this, BuildingGhost.GhostType.SingleSquare, BuildingObject.Dir.Down);
                };
                button.MouseOverOnceFunc = () => Bank.ShowCost(buildingsHandler.GetNewBuildingCost(type), this);
                button.MouseOutOnceFunc = () => Bank.HideCost(this);
            }
            // An arena is priced and sized by its game mode: one button per mode.
            foreach (Arena.GameMode.Type gameModeType in new[] { Arena.GameMode.Type.Duel, Arena.GameMode.Type.CaptureTheFlag, Arena.GameMode.Type.TeamDeathmatch, Arena.GameMode.Type.BattleRoyale }) {
                Button_UI button = transform.Find("Arena" + gameModeType + "Btn").GetComponent<Button_UI>();
                button.ClickFunc = () => {
                    buildingType = BuildingsHandler.BuildingType.Arena;
                    arenaGameModeType = gameModeType;
                    BuildingGhost.Show(this, BuildingGhost.GhostType.SingleSquare, BuildingObject.Dir.Down);
                };
                // Priced by game mode through the GetNewBuildingCost overload that takes an arena
                // mode.
                button.MouseOverOnceFunc = () => Bank.ShowCost(buildingsHandler.GetNewBuildingCost(gameModeType), this);
                button.MouseOutOnceFunc = () => Bank.HideCost(this);
            }
        }

        private void Update() {
            // The Agility Target, the Duel Showdown and the Capture the Flag arena are built once their research is done.
            transform.Find("AgilityTargetBtn").gameObject.SetActive(Research.IsUnlocked(Research.Type.AgilityTarget));
            transform.Find("DuelShowdownBtn").gameObject.SetActive(Research.IsUnlocked(Research.Type.DuelShowdown));
            transform.Find("ArenaCaptureTheFlagBtn").gameObject.SetActive(Research.IsUnlocked(Research.Type.Arena_CTF_Small));
            // The button visibility above is refreshed every frame, even with no tool picked. The
            // mouse handling below needs a picked type.
            if (buildingType == null) return;
            // Snapped every frame, so the press and the release each read the cell under the mouse
            // at that moment.
            Vector3 mousePosition = buildingManager.GetBuildingWorldPositionSnapToQuadrant(UtilsClass.GetMouseWorldPosition());
            // A press over the UI starts no drag, so clicking a build button does not also begin a
            // placement.
            if (Input.GetMouseButtonDown(0) && !UICanvas.IsPointerOverGameObject()) {
                dragStartPosition = mousePosition;
            }
            // A release with no recorded press, such as one whose press began over the UI, places
            // nothing.
            if (Input.GetMouseButtonUp(0) && dragStartPosition != null) {
                Vector3 start = dragStartPosition.Value;
                // The cells' centres, moved out half a cell: the corners of the area.
                Vector3 lowerLeftPosition = new Vector3(Mathf.Min(start.x, mousePosition.x), Mathf.Min(start.y, mousePosition.y)) - new Vector3(1, 1) * BUILDING_QUADRANT_SIZE * .5f;
                Vector3 upperRightPosition = new Vector3(Mathf.Max(start.x, mousePosition.x), Mathf.Max(start.y, mousePosition.y)) + new Vector3(1, 1) * BUILDING_QUADRANT_SIZE * .5f;
                // Cleared before placing, so a failed placement needs a new press while the picked
                // type stays for another try.
                dragStartPosition = null;
                TryPlaceBuilding(buildingType.Value, lowerLeftPosition, upperRightPosition);
            }
            // A right click cancels the tool at any time, even in the middle of a drag.
            if (Input.GetMouseButtonDown(1)) {
                buildingType = null;
                dragStartPosition = null;
                BuildingGhost.Hide(this);
            }
        }

        private void TryPlaceBuilding(BuildingsHandler.BuildingType buildingType, Vector3 lowerLeftPosition, Vector3 upperRightPosition) {
            // Width and height in cells: with the corners above, (22.5-7.5)/5 = 3 and (17.5-7.5)/5
            // = 2, so the area is 3 by 2. Rounding absorbs float error.
            PosXY_Int size = new PosXY_Int(Mathf.RoundToInt((upperRightPosition.x - lowerLeftPosition.x) / BUILDING_QUADRANT_SIZE), Mathf.RoundToInt((upperRightPosition.y - lowerLeftPosition.y) / BUILDING_QUADRANT_SIZE));
            // Checked before the arena branch, so every type, arenas included, needs a free area.
            if (!buildingManager.IsValidAndEmptyWithSize(lowerLeftPosition, size)) {
                Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                return;
            }
            // Arenas are checked against their game mode's size limits and priced by mode, so they
            // leave this method here.
            if (buildingType == BuildingsHandler.BuildingType.Arena) {
                TryPlaceArena(lowerLeftPosition, upperRightPosition, size);
                return;
            }
            // Charged only after the area check, so an occupied area never costs gold.
            GoldCost goldCost = buildingsHandler.GetNewBuildingCost(buildingType);
            if (!Bank.TrySpendGoldCost(goldCost)) {
                Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford, goldCost.ToString()), 2f, false);
                return;
            }
            // This is the field; the parameter of the same name still drives the switch below.
            this.buildingType = null;
            BuildingGhost.Hide(this);
            Bank.HideCost(this);
            // Each Create makes the building. Every case except Warehouse then opens that
            // building's window through its static Show_Static.
            switch (buildingType) {
            case BuildingsHandler.BuildingType.FoodKiosk: BRT_Window_BuildFoodKiosk.Show_Static(FoodKiosk.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.DrinkKiosk: BRT_Window_BuildDrinkKiosk.Show_Static(DrinkKiosk.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.Bathroom: BRT_Window_BuildBathroom.Show_Static(Bathroom.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.Warehouse: Warehouse.BuildingComplete.Create(lowerLeftPosition, upperRightPosition); break;
            case BuildingsHandler.BuildingType.Workshop: BRT_Window_BuildWorkshop.Show_Static(Workshop.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.Laboratory: BRT_Window_BuildLaboratory.Show_Static(Laboratory.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.ShootingRange: BRT_Window_BuildShootingRange.Show_Static(ShootingRange.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.TargetPractice: BRT_Window_BuildTargetPractice.Show_Static(TargetPractice.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.AgilityTarget: BRT_Window_BuildAgilityTarget.Show_Static(AgilityTarget.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            case BuildingsHandler.BuildingType.DuelShowdown: BRT_Window_BuildDuelShowdown.Show_Static(DuelShowdown.BuildingComplete.Create(lowerLeftPosition, upperRightPosition)); break;
            }
        }

        /// <summary>
        /// The arena's sides and area must fit its game mode (Arena.CanBuild); the new arena's
        /// design window opens at once.
        /// </summary>
        private void TryPlaceArena(Vector3 lowerLeftPosition, Vector3 upperRightPosition, PosXY_Int size) {
            // The size rules live in Arena. When they fail, the error flags only choose which of
            // two messages is shown.
            if (!Arena.CanBuild(arenaGameModeType, size)) {
                Arena.GetCanBuildError(arenaGameModeType, size, out bool widthTooSmall, out bool widthTooLarge, out bool heightTooSmall, out bool heightTooLarge, out bool areaTooSmall, out bool areaTooLarge);
                // Any too-small width, height or area picks the CanNotMakeBuildingSmaller key;
                // otherwise the CanNotMakeBuildingBigger key is shown.
                Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(widthTooSmall || heightTooSmall || areaTooSmall ? BRT_Localization.Key.CanNotMakeBuildingSmaller : BRT_Localization.Key.CanNotMakeBuildingBigger));
                return;
            }
            // The same overload gives the arena button's hover price, so the charge matches what
            // was shown.
            GoldCost goldCost = buildingsHandler.GetNewBuildingCost(arenaGameModeType);
            if (!Bank.TrySpendGoldCost(goldCost)) {
                Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford, goldCost.ToString()), 2f, false);
                return;
            }
            // Only the tool is cleared. arenaGameModeType keeps its value until the next arena
            // button sets it.
            buildingType = null;
            BuildingGhost.Hide(this);
            Bank.HideCost(this);
            // The game mode passed to Create fixes the new arena's mode.
            BRT_Window_BuildArena.Show_Static(Arena.BuildingComplete.Create(lowerLeftPosition, upperRightPosition, arenaGameModeType));
        }
    }
}
