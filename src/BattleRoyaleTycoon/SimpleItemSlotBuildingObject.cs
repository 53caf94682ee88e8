/*
 * One-cell building holding a SimpleSlot reference. The constructor fixes dir to Right, stores the
 * slot, registers the 1x1 footprint and makes that cell walkable. GetBuyCost prices each further
 * purchase, and Save and Load go through JSON keyed on the world position.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;

namespace BattleRoyaleTycoon {
    public static partial class Park {

        /*
        * Item Dispenser Building
        * */
        public class SimpleItemSlotBuildingObject : BuildingObject {
            
            private SimpleSlot slot;

            /// <summary>
            /// Setup runs first so quadrantPosition is set before the footprint is registered and
            /// the cell made walkable; no Dir is taken, so the object is always Right.
            /// </summary>
            public SimpleItemSlotBuildingObject(BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, SimpleSlot slot) {
                Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, Dir.Right);
                SetSlot(slot);
                int[,] gridArr = GetGridInfo(dir);
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, GetSize(gridArr));
                ApplyPathfindingWalls(pathfinding, quadrantPosition, new int[gridArr.GetLength(0), gridArr.GetLength(1)] );
            }
            
            public static GoldCost GetBuyCost(int alreadyBoughtAmount) {
                // Rises by 5000 per purchase already made: none bought gives (50 + 0) * 100 =
                // 5000, two bought give (50 + 100) * 100 = 15000.
                return new GoldCost((50 + 50 * alreadyBoughtAmount) * 100);
            }
            
            public override BuildingObject.Type GetBuildingObjectType() {
                return Type.SimpleItemSlot;
            }
            
            private void SetSlot(SimpleSlot slot) {
                this.slot = slot;
            }
            
            public override int[,] GetGridInfo() {
                return GetGridInfo_Static(dir);
            }

            public override int[,] GetGridInfo(Dir dir) {
                return GetGridInfo_Static(dir);
            }
            
            /// <summary>
            /// A single 0 cell; inverting or rotating a 1x1 grid leaves {{0}} for every Dir.
            /// </summary>
            public static int[,] GetGridInfo_Static(Dir dir) {
                int[,] _gridArr = new int[,] {
                    { 0 } // Bottom is facingDir
                };
                // IMPORTANT! Rotation works CLOCKWISE, does not affect object rendering
                _gridArr = InvertGridY(_gridArr);
                return RotateGrid(_gridArr, dir);
            }
            
            /*
             * Saving and Loading
             * */
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    type = GetType().Name,
                    baseSaveObject = GetBaseSaveObject(),
                    slotId = 0
                };
            }

            public override string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            
            /// <summary>
            /// Rebuilds the object at the saved worldPosition through the constructor, which
            /// registers it again.
            /// </summary>
            public static SimpleItemSlotBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, BaseObjectReferences baseObjectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                SimpleItemSlotBuildingObject simpleItemSlotBuildingObject = new SimpleItemSlotBuildingObject(
                    buildingQuadrantSystem, pathfinding,
                    saveObject.baseSaveObject.worldPosition,
                    null
                );
                return simpleItemSlotBuildingObject;
            }
            
            // There might be special parameters in the future
            [Serializable]
            private struct SaveObject {
                public string type;
                public BaseSaveObject baseSaveObject;
                public int slotId;
            }

        }

    }

}
