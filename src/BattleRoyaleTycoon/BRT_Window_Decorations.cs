using UnityEngine;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The decorations bar: a button per decoration type (statue, bush, lamp, ...) or the ground
    /// tile picks it; a left click on the park places it there through BRT_ParkEnvironment when its
    /// cells are free, a right click puts the tool away. Another button shows or hides the
    /// environment overlay, the decorations' value on each cell.
    /// </summary>
    public class BRT_Window_Decorations : MonoBehaviour, BuildingGhost.IGhostCaller {

        private ParkPlacedObjectHandler.Type? objectType;

        private void Awake() {
            foreach (ParkPlacedObjectHandler.Type type in System.Enum.GetValues(typeof(ParkPlacedObjectHandler.Type))) {
                Transform btn = transform.Find(type + "Btn");
                if (btn == null) continue;
                btn.GetComponent<Button_UI>().ClickFunc = () => {
                    objectType = type;
                    BuildingGhost.Show(this, BuildingGhost.GhostType.SingleSquare, BuildingObject.Dir.Down);
                };
            }
            transform.Find("environmentOverlayBtn").GetComponent<Button_UI>().ClickFunc = BRT_Overlay_Environment.Toggle_Static;
        }

        private void Update() {
            if (objectType == null) return;
            if (Input.GetMouseButtonDown(0) && !UICanvas.IsPointerOverGameObject()) {
                MyUtils.PosXY_Int quadrantPosition = buildingManager.GetBuildingQuadrantPosition(UtilsClass.GetMouseWorldPosition());
                if (objectType == ParkPlacedObjectHandler.Type.GroundTile) {
                    parkPlacedObjectHandler.AddGroundTile(quadrantPosition, new MyUtils.PosXY_Int(1, 1));
                } else if (!parkEnvironment.TryAddObject(objectType.Value, quadrantPosition, BuildingObject.Dir.Down)) {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                }
            }
            if (Input.GetMouseButtonDown(1)) {
                objectType = null;
                BuildingGhost.Hide(this);
            }
        }
    }
}
