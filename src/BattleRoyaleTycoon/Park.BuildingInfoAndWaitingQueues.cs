/*
 * Builds, tracks and draws the 2x2 pieces that make up park waiting queues. ParkBuildingInfo
 * subclasses describe what occupies a park cell and whether it can be walked on. The WaitingQueue
 * subclass keeps four neighbour flags that RefreshNeighbours fills from the manager's connection
 * groups. WaitingQueueManager holds every placed piece and a list of connection groups, each tied
 * to one WaitingQueue; a piece joins a group when its footprint covers one of that group's
 * connections. WaitingQueueVisual and GetWaitingQueuePositionList both read the flags as
 * RefreshNeighbours last set them, to pick sprites and stand points, and the visual adds a name
 * sign on a group's first-entrance piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static MyUtils;

namespace BattleRoyaleTycoon {

public static partial class Park {

    private partial class VisualHandler : BaseVisualHandler {
        public partial class WaitingQueueVisual : Visual {

            /// <summary>
            /// Creates a "Waiting Queue" GameObject at the piece's position and gives it a floor
            /// sprite. It draws fences and the flag for the current neighbour flags, then wraps the
            /// GameObject in a V_Object and passes it to Setup.
            /// </summary>
            public WaitingQueueVisual(ParkBuildingObject parkBuildingObject, ParkBuildingInfo.WaitingQueue waitingQueue) {
                this.parkBuildingObject = parkBuildingObject;
                this.waitingQueue = waitingQueue;
                GameObject gameObject = new GameObject("Waiting Queue");
                gameObject.transform.position = parkBuildingObject.GetPosition();

                // The fence list has to exist before UpdateVisual runs, because UpdateVisual
                // starts by destroying and clearing its contents.
                fenceSpriteList = new List<World_Sprite>();

                // Vector2.one * 5f * .5f is (2.5, 2.5), the same offset GetCenterPosition adds to
                // a piece's world position. The sprite set here is replaced by UpdateVisual a few
                // lines later.
                backgroundWorldSprite = World_Sprite.Create(gameObject.transform, Vector2.one * 5f * .5f, Vector3.one * 1f, Assets.i.s_WaitingQueueFloor, null, 0);
                // Sorting order -4 keeps the floor below the fence sprites, which are created with
                // sorting values 2 and -2.
                backgroundWorldSprite.SetSortingOrder(-4);

                UpdateVisual();

                V_Object vObject = V_Object.CreateObjectGameObject(gameObject);
                Setup(parkBuildingObject, vObject);
            }

            /// <summary>
            /// Rebuilds the piece's look from the four neighbour flags: floor sprite and fences
            /// first, then the entrance flag. Each call first removes the fences and flag made by
            /// the previous call, so calling it again after RefreshNeighbours replaces them rather
            /// than stacking new ones on top.
            /// </summary>
            public void UpdateVisual() {
                foreach (World_Sprite worldSprite in fenceSpriteList) {
                    worldSprite.DestroySelf();
                }
                fenceSpriteList.Clear();

                // These are the flags as the last RefreshNeighbours call on this piece left them.
                bool hasU = waitingQueue.hasNeighbourUp;
                bool hasD = waitingQueue.hasNeighbourDown;
                bool hasL = waitingQueue.hasNeighbourLeft;
                bool hasR = waitingQueue.hasNeighbourRight;

                // We can now check for the 4 cardinal directions

                string dirString = (hasU ? "1" : "0") + (hasD ? "1" : "0") + (hasL ? "1" : "0") + (hasR ? "1" : "0");

                // The key is four characters in Up, Down, Left, Right order; for example,
                // neighbours above and to the left give "1010" and the UL floor. The five patterns
                // with three or four bits set reach default, which logs an error, keeps the
                // current floor sprite and adds no fences.
                switch (dirString) {
                    default:
                        Debug.LogError("Unknown direction: " + dirString);
                        break;
                    // No neighbour, or only vertical neighbours, use the straight up-down floor
                    // with no fences.
                    case "0000":
                    case "1000":
                    case "0100":
                    case "1100":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_UD);
                        break;
                    // Horizontal runs get the left-right floor and two side fences. One sits at
                    // the base offset with sorting 2, the other is raised 7 units with sorting -2.
                    case "0010":
                    case "0001":
                    case "0011":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_LR);
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f, Vector3.one, Assets.i.s_WaitingQueueSideFence, null, 2));
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f + new Vector2(0, 7f), Vector3.one, Assets.i.s_WaitingQueueSideFence, null, -2));
                        break;
                    // Each corner uses a matching floor and a lower/upper fence pair. The upper
                    // fence is raised 2.55 units and sorted at -2, so it draws under the lower one
                    // at 2; the next three cases repeat this pattern with their own sprites.
                    case "1010":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_UL);
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f, Vector3.one, Assets.i.s_WaitingQueueSideFence_UL_Lower, null, 2));
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f + new Vector2(0,2.55f), Vector3.one, Assets.i.s_WaitingQueueSideFence_UL_Upper, null, -2));
                        break;
                    case "1001":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_UR);
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f, Vector3.one, Assets.i.s_WaitingQueueSideFence_UR_Lower, null, 2));
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f + new Vector2(0, 2.55f), Vector3.one, Assets.i.s_WaitingQueueSideFence_UR_Upper, null, -2));
                        break;
                    case "0110":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_DL);
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f, Vector3.one, Assets.i.s_WaitingQueueSideFence_DL_Lower, null, 2));
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f + new Vector2(0, 2.55f), Vector3.one, Assets.i.s_WaitingQueueSideFence_DL_Upper, null, -2));
                        break;
                    case "0101":
                        backgroundWorldSprite.SetSprite(Assets.i.s_WaitingQueueFloor_DR);
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f, Vector3.one, Assets.i.s_WaitingQueueSideFence_DR_Lower, null, 2));
                        fenceSpriteList.Add(World_Sprite.Create(vObject.GetLogic<V_IObjectTransform>().GetTransform().gameObject.transform, Vector2.one * 5f * .5f + new Vector2(0, 2.55f), Vector3.one, Assets.i.s_WaitingQueueSideFence_DR_Upper, null, -2));                        
                        break;
                }

                BuildingObject.Dir newDir;

                // Only single-neighbour patterns get their own direction. Every other pattern,
                // including "0000", straight two-neighbour runs and corners, falls to default and
                // is treated as Up.
                switch (dirString) {
                    default:
                    case "1000": newDir = BuildingObject.Dir.Up; break;
                    case "0100": newDir = BuildingObject.Dir.Down; break;
                    case "0010": newDir = BuildingObject.Dir.Left; break;
                    case "0001": newDir = BuildingObject.Dir.Right; break;
                }

                // Up and Down share one pole offset, while Left and Right differ only in x; the
                // default again maps to the Up values.
                Vector3 positionOffset;
                switch (newDir) {
                    default:
                    case BuildingObject.Dir.Up:      positionOffset = new Vector3(-2.11f, -2.438f); break;
                    case BuildingObject.Dir.Down:    positionOffset = new Vector3(-2.11f, -2.438f); break;
                    case BuildingObject.Dir.Left:    positionOffset = new Vector3(6.6f, -1.28f); break;
                    case BuildingObject.Dir.Right:   positionOffset = new Vector3(-1.67f, -1.28f); break;
                }

                // Drops the flag made by an earlier call before deciding whether this piece still
                // needs one.
                if (flagGameObject != null) {
                    UnityEngine.Object.Destroy(flagGameObject);
                    flagGameObject = null;
                }

                // Only spawn flag prefab on entrance pieces - so only there is a connection to the outside world!
                if (waitingQueueManager.IsWaitingQueueBuildingInfoFirstEntrance(waitingQueue)) {
                    // The sign text is the name of the building that owns the connected queue,
                    // found through buildingsHandler from the queue this piece feeds.
                    WaitingQueue connectedWaitingQueue = waitingQueueManager.GetWaitingQueueForBuildingInfo(waitingQueue);
                    BaseBuildingComplete connectedBaseBuildingComplete = buildingsHandler.GetBuildingCompleteWithWaitingQueue(connectedWaitingQueue);

                    flagGameObject = new GameObject("WaitingQueueFlag");
                    flagGameObject.transform.position = parkBuildingObject.GetPosition();

                    // Up and Down pieces use the small pole and a lower sign, at y 10 instead of
                    // 14.18.
                    Sprite poleSprite = Assets.i.s_WaitingQueuePole;
                    if (newDir == BuildingObject.Dir.Up || newDir == BuildingObject.Dir.Down) {
                        poleSprite = Assets.i.s_WaitingQueuePoleSmall;
                    }

                    World_Sprite flagPoleSprite = World_Sprite.Create(flagGameObject.transform, positionOffset, Vector3.one, poleSprite, null, 0);
                    flagPoleSprite.gameObject.name = "FlagPole";
                    // Sorting offset 4 for the pole and 19 for the sign background keeps the sign
                    // drawn above the pole.
                    flagPoleSprite.SetSortingOrderOffset(4);

                    Vector3 signPosition = new Vector3(-2.6f, 14.18f);
                    if (newDir == BuildingObject.Dir.Up || newDir == BuildingObject.Dir.Down) {
                        signPosition = new Vector3(-2.6f, 10f);
                    }
                    World_Sprite signBackground = World_Sprite.Create(flagPoleSprite.transform, signPosition, Vector3.one, Assets.i.s_WaitingQueueFlagBackground, null, 0);
                    signBackground.SetSortingOrderOffset(19);

                    // The text starts 0.9 units into the sign and is left-anchored, so longer
                    // names extend further along x.
                    TextMesh signTextMesh = UtilsClass.CreateWorldText(connectedBaseBuildingComplete.name, signBackground.transform, new Vector3(0.90f, 0f), 9, Color.white, TextAnchor.MiddleLeft, TextAlignment.Left, 5000);

                    signTextMesh.characterSize = 2.5f;

                    signTextMesh.font = GeneralAssets.i.f_NotoSans_Bold;
                    signTextMesh.GetComponent<Renderer>().material = GeneralAssets.i.f_NotoSans_Bold.material;

                    SpriteRenderer signTextSP = signBackground.gameObject.GetComponent<SpriteRenderer>();
                    // Sliced draw mode lets the background be resized through size without
                    // stretching its borders.
                    signTextSP.drawMode = SpriteDrawMode.Sliced;

                    // The sign is as wide as the rendered text plus 2 units, with a fixed height
                    // of 4. For example, text 10 units wide gives a 12 x 4 sign.
                    signTextSP.size = new Vector2(signTextMesh.GetComponent<Renderer>().bounds.extents.x * 2f + 2f, 4f);

                    // For Left-facing pieces the sign is moved left by the full text width, so it
                    // grows toward the opposite side from the other directions.
                    if (newDir == BuildingObject.Dir.Left) {
                        signBackground.transform.localPosition = new Vector3(-signTextMesh.GetComponent<Renderer>().bounds.extents.x * 2f, signBackground.transform.localPosition.y);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Base for anything placed on a park cell. Subclasses differ only in walkability, which
    /// defaults to not walkable.
    /// </summary>
    public abstract class ParkBuildingInfo {

        protected ParkBuildingInfo() {
        }

        protected void Setup() {
        }

        public virtual bool GetIsWalkable() {
            return false;
        }

        public class BuildingComplete : ParkBuildingInfo {
            public BaseBuildingComplete baseBuildingComplete;

            public BuildingComplete(BaseBuildingComplete baseBuildingComplete) {
                this.baseBuildingComplete = baseBuildingComplete;
            }
            /// <summary>
            /// Among completed buildings, only warehouses can be walked on.
            /// </summary>
            public override bool GetIsWalkable() {
                if (baseBuildingComplete is Warehouse.BuildingComplete) return true;
                return false;
            }
        }

        public class EnvironmentObjectInfo : ParkBuildingInfo {
            public BRT_ParkEnvironment.EnvironmentObject environmentObject;

            public EnvironmentObjectInfo(BRT_ParkEnvironment.EnvironmentObject environmentObject) {
                this.environmentObject = environmentObject;
            }

            public override bool GetIsWalkable() => false;
        }

        public class GroundTile : ParkBuildingInfo {
            public GroundTile() {
            }

            public override bool GetIsWalkable() => true;
        }

        /// <summary>
        /// One 2x2 queue piece, anchored at its lower-left cell quadrantPosition. The public
        /// neighbour flags are written by RefreshNeighbours and read by the visual and by
        /// GetWaitingQueuePositionList.
        /// </summary>
        public class WaitingQueue : ParkBuildingInfo {

            public bool hasNeighbourUp;
            public bool hasNeighbourDown;
            public bool hasNeighbourLeft;
            public bool hasNeighbourRight;

            private PosXY_Int quadrantPosition;
            private ParkBuildingObject parkBuildingObject;

            public WaitingQueue(PosXY_Int quadrantPosition) {
                this.quadrantPosition = quadrantPosition;
            }

            public PosXY_Int GetQuadrantPosition() {
                return quadrantPosition;
            }

            /// <summary>
            /// Lists the four covered cells, anchor first. For example, (4,6) gives (4,6), (5,6),
            /// (4,7) and (5,7). AddWaitingQueueBuildingInfo turns the first entry into a world
            /// position.
            /// </summary>
            public List<PosXY_Int> GetPositionList() {
                List<PosXY_Int> positionList = new List<PosXY_Int>();
                positionList.Add(new PosXY_Int(quadrantPosition.x, quadrantPosition.y));
                positionList.Add(new PosXY_Int(quadrantPosition.x + 1, quadrantPosition.y));
                positionList.Add(new PosXY_Int(quadrantPosition.x, quadrantPosition.y + 1));
                positionList.Add(new PosXY_Int(quadrantPosition.x + 1, quadrantPosition.y + 1));
                return positionList;
            }

            public void SetParkBuildingObject(ParkBuildingObject parkBuildingObject) {
                this.parkBuildingObject = parkBuildingObject;
            }

            public override bool GetIsWalkable() => true;

            private Vector3 GetCenterPosition() {
                // World position of the anchor cell plus (2.5, 2.5).
                return buildingManager.GetBuildingWorldPosition(quadrantPosition) + new Vector3(1, 1) * 5f * .5f;
            }

            /// <summary>
            /// Asks the manager for the directions to the previous and next pieces in this piece's
            /// group, and marks a side as connected if either direction matches it. A piece in no
            /// group gets null for both, so all four flags become false and it renders as "0000".
            /// </summary>
            public void RefreshNeighbours() {
                waitingQueueManager.TryGetNeighbourDirections(this, out BuildingObject.Dir? previousNeighbour, out BuildingObject.Dir? nextNeighbour);

                hasNeighbourUp    = previousNeighbour == BuildingObject.Dir.Up    && previousNeighbour != null || nextNeighbour == BuildingObject.Dir.Up    && nextNeighbour != null;
                hasNeighbourDown  = previousNeighbour == BuildingObject.Dir.Down  && previousNeighbour != null || nextNeighbour == BuildingObject.Dir.Down  && nextNeighbour != null;
                hasNeighbourLeft  = previousNeighbour == BuildingObject.Dir.Left  && previousNeighbour != null || nextNeighbour == BuildingObject.Dir.Left  && nextNeighbour != null;
                hasNeighbourRight = previousNeighbour == BuildingObject.Dir.Right && previousNeighbour != null || nextNeighbour == BuildingObject.Dir.Right && nextNeighbour != null;
            }

            /// <summary>
            /// Returns two stand points per piece, each 2.5 units from the centre toward a
            /// connected side, chosen with the same four-flag key as the visual. For example,
            /// "1001" gives centre + (0, 2.5) and centre + (2.5, 0). Patterns with three or four
            /// bits set log an error and return an empty list.
            /// </summary>
            public List<Vector3> GetWaitingQueuePositionList() {
                List<Vector3> positionList = new List<Vector3>();

                bool hasU = hasNeighbourUp;
                bool hasD = hasNeighbourDown;
                bool hasL = hasNeighbourLeft;
                bool hasR = hasNeighbourRight;

                // We can now check for the 4 cardinal directions

                string dirString = (hasU ? "1" : "0") + (hasD ? "1" : "0") + (hasL ? "1" : "0") + (hasR ? "1" : "0");

                switch (dirString) {
                    default:
                        Debug.LogError("Unknown direction: " + dirString);
                        break;
                    // Unconnected and vertical pieces give the top and bottom points.
                    case "0000":
                    case "1000":
                    case "0100":
                    case "1100":
                        positionList.Add(GetCenterPosition() + new Vector3(0f, 2.5f));
                        positionList.Add(GetCenterPosition() + new Vector3(0f, -2.5f));
                        break;
                    // Horizontal pieces give the left and right points.
                    case "0010":
                    case "0001":
                    case "0011":
                        positionList.Add(GetCenterPosition() + new Vector3(-2.5f, 0f));
                        positionList.Add(GetCenterPosition() + new Vector3(2.5f, 0f));
                        break;
                    case "1010":
                        positionList.Add(GetCenterPosition() + new Vector3(0f, 2.5f));
                        positionList.Add(GetCenterPosition() + new Vector3(-2.5f, 0f));
                        break;
                    case "1001":
                        positionList.Add(GetCenterPosition() + new Vector3(0f, 2.5f));
                        positionList.Add(GetCenterPosition() + new Vector3(2.5f, 0f));
                        break;
                    case "0110":
                        positionList.Add(GetCenterPosition() + new Vector3(0f, -2.5f));
                        positionList.Add(GetCenterPosition() + new Vector3(-2.5f, 0f));
                        break;
                    case "0101":
                        positionList.Add(GetCenterPosition() + new Vector3(0f, -2.5f));
                        positionList.Add(GetCenterPosition() + new Vector3(2.5f, 0f));
                        break;
                }
                return positionList;
            }

            #region Save/Load
            /// <summary>
            /// Serializable so that JsonUtility can write and read its public fields.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public bool hasNeighbourUp;
                public bool hasNeighbourDown;
                public bool hasNeighbourLeft;
                public bool hasNeighbourRight;

                public PosXY_Int quadrantPosition;
                public ParkBuildingObject parkBuildingObject;
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                };
            }

            public string Save() {
                Debug.LogError("ERROR");
                return JsonUtility.ToJson(GetSaveObject());
            }

            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            }

            #endregion
        }
    }

    public partial class WaitingQueueManager {


        /// <summary>
        /// Raised after a piece is added to or removed from the piece list, whether or not it
        /// belongs to a group.
        /// </summary>
        public event EventHandler OnWaitingQueueBuildingInfoAdded;
        public event EventHandler OnWaitingQueueBuildingInfoRemoved;

        /// <summary>
        /// Every placed piece, grouped or not.
        /// </summary>
        private List<ParkBuildingInfo.WaitingQueue> waitingQueueBuildingInfoList;
        /// <summary>
        /// Each group ties one WaitingQueue to its connections and member pieces.
        /// GetWaitingQueueConnectionGroupList returns this list itself, so callers share it.
        /// </summary>
        private List<WaitingQueueConnectionGroup> waitingQueueConnectionGroupList;
        
        public WaitingQueueManager() {
            waitingQueueBuildingInfoList = new List<ParkBuildingInfo.WaitingQueue>();
            waitingQueueConnectionGroupList = new List<WaitingQueueConnectionGroup>();
        }

        public List<WaitingQueueConnectionGroup> GetWaitingQueueConnectionGroupList() {
            return waitingQueueConnectionGroupList;
        }

        /// <summary>
        /// Removes every placed piece belonging to this queue, then the queue's group. The order
        /// matters because the piece-to-queue lookup scans the group list: removing the group first
        /// would make every lookup return null and leave the pieces in place.
        /// </summary>
        public void DestroyWaitingQueue(WaitingQueue waitingQueue) {
            // Destroy all Active Waiting Queue Objects
            List<ParkBuildingInfo.WaitingQueue> waitingQueueBuildingInfoList = new List<ParkBuildingInfo.WaitingQueue>(this.waitingQueueBuildingInfoList);
            // The loop runs backwards over a copy, so changes to the member list made while
            // objects are removed cannot disturb it.
            for (int i = waitingQueueBuildingInfoList.Count - 1; i >= 0; i--) {
                ParkBuildingInfo.WaitingQueue buildingInfo = waitingQueueBuildingInfoList[i];
                if (GetWaitingQueueForBuildingInfo(buildingInfo) == waitingQueue) {
                    parkPlacedObjectHandler.TryRemoveObject(buildingInfo.GetQuadrantPosition());
                }
            }
            RemoveWaitingQueue(waitingQueue);
        }

        /// <summary>
        /// Stores the piece. If its footprint covers every cell of some connection, it joins the
        /// first such group: the group's queue gets a new world point at the anchor cell plus (2.5,
        /// 2.5), and the group records the piece. Pieces that cover no connection stay ungrouped.
        /// </summary>
        public void AddWaitingQueueBuildingInfo(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            waitingQueueBuildingInfoList.Add(waitingQueueBuildingInfo);

            if (TryGetBuildingInfoOccupyAnyConnection(waitingQueueBuildingInfo, out WaitingQueueConnectionGroup waitingQueueConnectionGroup, out WaitingQueueConnection waitingQueueConnection)) {
                waitingQueueConnectionGroup.waitingQueue.AddPosition(buildingManager.GetBuildingWorldPosition(waitingQueueBuildingInfo.GetPositionList()[0]) + Vector3.one * 5f * .5f);
                waitingQueueConnectionGroup.AddWaitingQueueBuildingInfo(waitingQueueBuildingInfo);
            } else {
            }
            OnWaitingQueueBuildingInfoAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Leaves its group first, if it has one, then the piece list. List.Remove changes nothing
        /// when the piece is not present.
        /// </summary>
        public void RemoveWaitingQueueBuildingInfo(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {

            WaitingQueueConnectionGroup waitingQueueConnectionGroup = GetWaitingQueueConnectionGroupForBuildingInfo(waitingQueueBuildingInfo);
            if (waitingQueueConnectionGroup != null) {
                waitingQueueConnectionGroup.RemoveWaitingQueueBuildingInfo(waitingQueueBuildingInfo);
            }

            waitingQueueBuildingInfoList.Remove(waitingQueueBuildingInfo);

            OnWaitingQueueBuildingInfoRemoved?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True when no group contains the piece.
        /// </summary>
        public bool IsWaitingQueueNotConnectedToAnything(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            return GetWaitingQueueForBuildingInfo(waitingQueueBuildingInfo) == null;
        }

        /// <summary>
        /// A piece can be removed when it is its group's first entrance or when it belongs to no
        /// group.
        /// </summary>
        public bool CanRemove(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            return IsWaitingQueueBuildingInfoFirstEntrance(waitingQueueBuildingInfo) || GetWaitingQueueForBuildingInfo(waitingQueueBuildingInfo) == null;
        }

        /// <summary>
        /// This building info is the first entrance to either a Waiting Queue or a Building Complete
        /// </summary>
        public bool IsWaitingQueueBuildingInfoFirstEntrance(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            // Only the first group that contains the piece is asked; a piece in no group is never
            // an entrance.
            foreach (WaitingQueueConnectionGroup group in waitingQueueConnectionGroupList) {
                if (group.DoesGroupContainBuildingInfo(waitingQueueBuildingInfo)) {
                    return group.IsWaitingQueueBuildingInfoFirstEntrance(waitingQueueBuildingInfo);
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan in group-list order: the first group containing the piece decides, and the
        /// result is null if none does. The lookups below follow the same pattern.
        /// </summary>
        public WaitingQueue GetWaitingQueueForBuildingInfo(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            foreach (WaitingQueueConnectionGroup waitingQueueConnectionGroup in waitingQueueConnectionGroupList) {
                if (waitingQueueConnectionGroup.DoesGroupContainBuildingInfo(waitingQueueBuildingInfo)) {
                    return waitingQueueConnectionGroup.waitingQueue;
                }
            }
            return null;
        }

        public WaitingQueueConnectionGroup GetWaitingQueueConnectionGroupForBuildingInfo(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            foreach (WaitingQueueConnectionGroup waitingQueueConnectionGroup in waitingQueueConnectionGroupList) {
                if (waitingQueueConnectionGroup.DoesGroupContainBuildingInfo(waitingQueueBuildingInfo)) {
                    return waitingQueueConnectionGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Groups are matched by reference to their queue.
        /// </summary>
        public WaitingQueueConnectionGroup GetWaitingQueueConnectionGroupWithWaitingQueue(WaitingQueue waitingQueue) {
            foreach (WaitingQueueConnectionGroup connectionGroup in waitingQueueConnectionGroupList) {
                if (connectionGroup.waitingQueue == waitingQueue) return connectionGroup;
            }
            return null;
        }

        /// <summary>
        /// Both out values come from the containing group. Both are null when no group contains the
        /// piece, which RefreshNeighbours turns into four false flags.
        /// </summary>
        public void TryGetNeighbourDirections(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo, out BuildingObject.Dir? previousNeighbour, out BuildingObject.Dir? nextNeighbour) {
            foreach(WaitingQueueConnectionGroup waitingQueueConnectionGroup in waitingQueueConnectionGroupList) {
                if (waitingQueueConnectionGroup.DoesGroupContainBuildingInfo(waitingQueueBuildingInfo)) {
                    waitingQueueConnectionGroup.TryGetNeighbourDirections(waitingQueueBuildingInfo, out previousNeighbour, out nextNeighbour);
                    return;
                }
            }
            previousNeighbour = null;
            nextNeighbour = null;
        }

        /// <summary>
        /// Falls back to Right when no group contains the piece.
        /// </summary>
        public BuildingObject.Dir GetBuildingDirForWaitingQueueBuildingInfo(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            foreach (WaitingQueueConnectionGroup waitingQueueConnectionGroup in waitingQueueConnectionGroupList) {
                if (waitingQueueConnectionGroup.DoesGroupContainBuildingInfo(waitingQueueBuildingInfo)) {
                    return waitingQueueConnectionGroup.GetBuildingDirForBuildingInfo(waitingQueueBuildingInfo);
                }
            }
            return BuildingObject.Dir.Right;    // Return a default direction
        }

        /// <summary>
        /// Returns the first connection, in group-list order, whose cells all lie inside the piece,
        /// or null if there is none.
        /// </summary>
        private WaitingQueueConnection GetWaitingQueueConnectionThatBuildingInfoOccupies(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo) {
            foreach (WaitingQueueConnectionGroup group in waitingQueueConnectionGroupList) {
                foreach (WaitingQueueConnection connection in group.GetWaitingQueueConnectionList()) {
                    if (DoesWaitingQueueBuildingInfoOccupyConnection(waitingQueueBuildingInfo, connection)) {
                        return connection;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same search, but it also reports the owning group; both out values are null when it
        /// returns false.
        /// </summary>
        private bool TryGetBuildingInfoOccupyAnyConnection(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo, out WaitingQueueConnectionGroup waitingQueueConnectionGroup, out WaitingQueueConnection waitingQueueConnection) {
            foreach (WaitingQueueConnectionGroup group in waitingQueueConnectionGroupList) {
                foreach (WaitingQueueConnection connection in group.GetWaitingQueueConnectionList()) {
                    if (DoesWaitingQueueBuildingInfoOccupyConnection(waitingQueueBuildingInfo, connection)) {
                        waitingQueueConnection = connection;
                        waitingQueueConnectionGroup = group;
                        return true;
                    }
                }
            }
            waitingQueueConnection = null;
            waitingQueueConnectionGroup = null;
            return false;
        }

        /// <summary>
        /// True when each cell of the connection is one of the piece's four cells, so a connection
        /// with no cells counts as occupied. For example, a piece at (4,6) with connection cells
        /// (5,6) and (5,7) gives true; adding (6,6) to the connection gives false.
        /// </summary>
        private bool DoesWaitingQueueBuildingInfoOccupyConnection(ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo, WaitingQueueConnection waitingQueueConnection) {
            List<PosXY_Int> positionListBuildingInfo = waitingQueueConnection.GetPositionList();
            List<PosXY_Int> positionListBuildingInfoCompare = waitingQueueBuildingInfo.GetPositionList();

            foreach (PosXY_Int posXY in positionListBuildingInfo) {
                // Loop through check building info positions, to see if any is on the connection
                bool hasFoundConnection = false;
                foreach (PosXY_Int posXYCompare in positionListBuildingInfoCompare) {
                    if (posXYCompare.x == posXY.x && posXYCompare.y == posXY.y) {
                        hasFoundConnection = true;
                        break;
                    }
                }
                if (!hasFoundConnection) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks whether a 2x2 piece anchored here would cover every cell of some connection's
        /// double-size list, and whether the building manager reports that 2x2 area as valid and
        /// empty. For example, anchor (4,6) accepts only cells with x 4–5 and y 6–7. Returns true
        /// for the first connection that passes both checks.
        /// </summary>
        public bool IsPositionValidWaitingQueueConnection(PosXY_Int waitingQueueLowerLeftXY) {
            List<WaitingQueueConnectionGroup> waitingQueueConnectionGroupList = GetWaitingQueueConnectionGroupList();
            foreach (WaitingQueueConnectionGroup connectionGroup in waitingQueueConnectionGroupList) {
                List<WaitingQueueConnection> connectionList = connectionGroup.GetWaitingQueueConnectionList();
                foreach (WaitingQueueConnection connection in connectionList) {
                    List<PosXY_Int> doubleSizeConnectionPositionList = connection.GetDoubleSizePositionList();
                    // Assumed true until a connection cell outside the 2x2 square is found.
                    bool hasFoundConnection = true;
                    foreach(PosXY_Int posXYConnection in doubleSizeConnectionPositionList) {
                        if (
                            !(posXYConnection.x == waitingQueueLowerLeftXY.x && posXYConnection.y == waitingQueueLowerLeftXY.y) &&
                            !(posXYConnection.x == waitingQueueLowerLeftXY.x && posXYConnection.y == waitingQueueLowerLeftXY.y + 1) &&
                            !(posXYConnection.x == waitingQueueLowerLeftXY.x + 1 && posXYConnection.y == waitingQueueLowerLeftXY.y) &&
                            !(posXYConnection.x == waitingQueueLowerLeftXY.x + 1 && posXYConnection.y == waitingQueueLowerLeftXY.y + 1)
                        ) {
                            // Position not found
                            hasFoundConnection = false;
                            break;
                        }
                    }
                    if (hasFoundConnection) {
                        // Check if position can place new waiting queue
                        PosXY_Int size = new PosXY_Int(2, 2);
                        // A matching connection whose area is blocked does not end the search;
                        // later connections are still tried.
                        if (buildingManager.IsValidAndEmptyWithSize(waitingQueueLowerLeftXY, size)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Delegates to the group that owns this queue.
        /// </summary>
        public bool CanRemoveWaitingQueue(WaitingQueue waitingQueue) {
            WaitingQueueConnectionGroup waitingQueueConnectionGroup = GetWaitingQueueConnectionGroupWithWaitingQueue(waitingQueue);
            return waitingQueueConnectionGroup.CanRemove();
        }

        /// <summary>
        /// Drops only the queue's group; its pieces stay in waitingQueueBuildingInfoList.
        /// </summary>
        public void RemoveWaitingQueue(WaitingQueue waitingQueue) {
            WaitingQueueConnectionGroup waitingQueueConnectionGroup = GetWaitingQueueConnectionGroupWithWaitingQueue(waitingQueue);
            waitingQueueConnectionGroupList.Remove(waitingQueueConnectionGroup);
        }
    }
}

}
