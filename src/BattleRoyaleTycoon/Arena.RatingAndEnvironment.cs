/*
 * Turns an arena's layout and match results into normalized quality scores and keeps a grid of
 * decoration values for it. ArenaAttributes maps raw measurements (dimensions, wall distance,
 * sight lines, spawn and weapon counts) to four 0–1 attributes. ArenaRating keeps a rolling window
 * of recent match results and blends their averages with a decoration score into one 0–1 rating.
 * EnvironmentHandler owns the environment objects: each stamps a diamond-shaped falloff of values
 * into a shared EnvironmentQuadrantSystem grid, and removing or loading objects clears and
 * re-stamps the whole grid. The building objects for environment pieces, base positions and placed
 * items claim a 1x1 cell in the building quadrant system when constructed. On load, they register
 * an ObjectReferences link action to reattach what they point at.
 */
using Helper;
using static BattleRoyaleTycoon.Park;
using System;
using System.Collections.Generic;
using UnityEngine;
using V_AnimationSystem;

namespace BattleRoyaleTycoon {
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {
        public partial class BuildingComplete : BaseBuildingComplete {
            private const Park.BuildingsHandler.BuildingType BUILDINGTYPE_ARENA = Park.BuildingsHandler.BuildingType.Arena;

            public const int PATHFINDING_WEIGHT_DEFAULT       = 15;
            public const int PATHFINDING_WEIGHT_WALLNEIGHBOUR = 15;
            public const int PATHFINDING_WEIGHT_WALLCORNER    = 15;
            /// <summary>
            /// The risk weights rise from low to high (8, 14, 22), and the desire weight is zero.
            /// </summary>
            public const int PATHFINDING_RISK_WEIGHT_LOW      = 8;
            public const int PATHFINDING_RISK_WEIGHT_MED      = 14;
            public const int PATHFINDING_RISK_WEIGHT_HIGH     = 22;
            public const int PATHFINDING_DESIRE_WEIGHT_DESIRE = 0;

        }

        public class ArenaAttributes {
            /// <summary>
            /// Each attribute is multiplied by 100, rounded to an int, then divided by 10, giving a
            /// 0–10 figure with one decimal: 0.734 becomes 73 and prints as 7.3.
            /// </summary>
            public override string ToString() => "Attributes:\n" +
                   $"attr_openness: {Mathf.RoundToInt(attr_openness * 100f) / 10f}\n" +
                   $"attr_size: {Mathf.RoundToInt(attr_size * 100f) / 10f}\n" +
                   $"attr_playerAmount: {Mathf.RoundToInt(attr_playerAmount * 100f) / 10f}\n" +
                   $"attr_weaponAmount: {Mathf.RoundToInt(attr_weaponAmount * 100f) / 10f}";

            /// <summary>
            /// All four attributes are left in the 0–1 range by CalculateArenaAttributes, which
            /// clamps each one.
            /// </summary>
            public float attr_openness;
            public float attr_size;
            public float attr_playerAmount;
            public float attr_weaponAmount;

            /// <summary>
            /// Each attribute is computed as (value - low) / (high - low) and clamped to 0–1, so
            /// values at or below the low bound give 0 and values at or above the high bound give
            /// 1.
            /// </summary>
            public static Arena.ArenaAttributes CalculateArenaAttributes(int arenaWidth, int arenaHeight, float avgDistanceToWall, float avgLineOfSightScore, int arenaSpawnPositionCount, int arenaWeaponCount, Arena.GameMode.Type gameModeType) {
                float attr_size = 0f;
                float attr_openness = 0f;
                float attr_playerAmount = 0f;
                float attr_weaponAmount = 0f;
                float minArenaSize = 800f;
                float maxArenaSize = 4000f;
                // Duel lowers the upper bound, so a small arena already counts as full size: 40x40
                // = 1600 gives (1600-800)/3200 = 0.25 normally, but (1600-800)/700 ≈ 1.14, clamped
                // to 1, in Duel.
                if (gameModeType == Arena.GameMode.Type.Duel) {
                    maxArenaSize = 1500f;
                }
                attr_size = (float)(arenaWidth * arenaHeight);
                attr_size = (attr_size - minArenaSize) / (maxArenaSize - minArenaSize);
                attr_size = Mathf.Clamp01(attr_size);

                // The openness bounds scale with the longer side, so a wide, thin arena is judged
                // by its width. For 40x40 the mid bound is 24 and the max is 48.
                int arenaSize = Mathf.Max(arenaWidth, arenaHeight);
                float avgOpenness_Mid = (float)arenaSize * 0.6f;
                float avgOpenness_Max = (float)arenaSize * 1.2f;
                // The wall distance and sight-line score are summed and divided by 1.7. Example:
                // 10 + 40 = 50, and 50 / 1.7 ≈ 29.4, which gives (29.4-24)/(48-24) ≈ 0.225 on a
                // 40x40 arena.
                attr_openness = (avgDistanceToWall + avgLineOfSightScore) / 1.7f;
                attr_openness = (attr_openness - avgOpenness_Mid) / (avgOpenness_Max - avgOpenness_Mid);
                attr_openness = Mathf.Clamp01(attr_openness);

                float playerAmount = (float)arenaSpawnPositionCount;
                float playerAmountMinFullAtSize = 2f;
                // The upper bound grows with the size attribute but is never below 4, so the
                // denominator is at least 2 and cannot be zero. At attr_size 0.25 the bound is 10,
                // so 6 spawns give (6-2)/8 = 0.5.
                float playerAmountMaxFullAtSize = Mathf.Max(40f * attr_size, playerAmountMinFullAtSize + 2f); //At least 2 more than min
                // Duel fixes the range at 0 to 2 spawns regardless of size, so one spawn gives 0.5
                // and two or more give 1.
                if (gameModeType == Arena.GameMode.Type.Duel) {
                    playerAmountMinFullAtSize = 0f;
                    playerAmountMaxFullAtSize = 2f;
                }
                attr_playerAmount = (playerAmount - playerAmountMinFullAtSize) / (playerAmountMaxFullAtSize - playerAmountMinFullAtSize);
                attr_playerAmount = Mathf.Clamp01(attr_playerAmount);

                float weaponAmount = (float)arenaWeaponCount;
                float weaponAmountMinFullAtSize = 0f;
                // Weapons are judged against 1.3 per spawn position: 6 spawns allow 7.8 weapons,
                // so 5 weapons give 5/7.8 ≈ 0.64.
                float weaponAmountMaxFullAtSize = 1.3f * playerAmount;
                // With no spawn positions the denominator would be zero, so the weapon attribute
                // is forced to 0 instead of being divided.
                if (playerAmount == 0f) {
                    attr_weaponAmount = 0f;
                }
                else {
                    attr_weaponAmount = (weaponAmount - weaponAmountMinFullAtSize) / (weaponAmountMaxFullAtSize - weaponAmountMinFullAtSize);
                    attr_weaponAmount = Mathf.Clamp01(attr_weaponAmount);
                }

                return new Arena.ArenaAttributes() {
                    attr_size = attr_size,
                    attr_openness = attr_openness,
                    attr_playerAmount = attr_playerAmount,
                    attr_weaponAmount = attr_weaponAmount,
                };
            }

        }

        /// <summary>
        /// Holds the last MAX_RATING_COUNT match results for one arena plus a decoration score, and
        /// normalizes each against bounds that depend on arena size and game mode.
        /// </summary>
        public class ArenaRating {
            /// <summary>
            /// AddRating drops the oldest entry once the window exceeds this count, so averages
            /// reflect only the latest 10 results.
            /// </summary>
            public const int MAX_RATING_COUNT = 10;

            /// <summary>
            /// This size attribute scales the upper bound for average time alive. It is fixed at
            /// construction, so a rating must be rebuilt if the arena's size changes.
            /// </summary>
            private float attr_size;
            /// <summary>
            /// This list is ordered oldest first; AddRating appends at the end and removes from
            /// index 0.
            /// </summary>
            private List<Arena.ArenaRating.RatingSingle> ratingSingleList;
            private float decorationScore;
            private Arena.GameMode.Type arenaGameModeType;

            private class RatingSingle {
                public float avgTimeAlive;
                public float itemQuality;
                public float mapUsage;

                public override string ToString() => $"avgTimeAlive: {avgTimeAlive}; itemQuality: {itemQuality}; mapUsage: {mapUsage}";
            }

            /// <summary>
            /// The decoration score starts at its maximum (100), so a new rating counts decoration
            /// as full until SetDecorationScore supplies a real value.
            /// </summary>
            public ArenaRating(float attr_size, Arena.GameMode.Type arenaGameModeType) {
                this.attr_size = attr_size;
                this.arenaGameModeType = arenaGameModeType;
                this.ratingSingleList = new List<Arena.ArenaRating.RatingSingle>();
                this.decorationScore = 0f;
                this.decorationScore = GetDecorationScoreMax();
            }

            /// <summary>
            /// Only the match results are cleared; the decoration score, size attribute and game
            /// mode stay as they were.
            /// </summary>
            public void Reset() => ratingSingleList = new List<Arena.ArenaRating.RatingSingle>();
            public void SetDecorationScore(float decorationScore) => this.decorationScore = decorationScore;

            private float GetAvgTimeAliveMin() => 0f;

            /// <summary>
            /// Example: attr_size 0.25 gives a 15 second ceiling. Below roughly 0.0167 the ceiling
            /// is under 1, and GetRatingNormalized then divides by 1 instead.
            /// </summary>
            private float GetAvgTimeAliveMax() { // grows with arena attr_size
                return 60f * attr_size;
            }

            private float GetItemQualityMin() => 0f;
            private float GetItemQualityMax() => 1f;

            /// <summary>
            /// Returns 20 for Duel and 30 for DeathMatch, FreeForAll and any other mode through the
            /// default branch.
            /// </summary>
            public int GetMapUsageIgnoreZeroNodeAmount() {
                switch (arenaGameModeType) {
                    case GameMode.Type.DeathMatch:
                    case GameMode.Type.FreeForAll:
                    default:
                        return 30;
                    case GameMode.Type.Duel:
                        return 20;
                }
            }

            private float GetMapUsageMin() => 0f;
            /// <summary>
            /// Duel uses a lower ceiling of 10 against 15 for other modes, so the same raw usage
            /// rates higher in a Duel: 9 gives 0.9 rather than 0.6.
            /// </summary>
            private float GetMapUsageMax() {
                switch (arenaGameModeType) {
                    case GameMode.Type.DeathMatch:
                    case GameMode.Type.FreeForAll:
                    default:
                        return 15f;
                    case GameMode.Type.Duel:
                        return 10f;
                }
            }

            private float GetDecorationScoreMin() => 0f;
            private float GetDecorationScoreMax() => 100f;
            /// <summary>
            /// Each output is (average - min) / max(max - min, 1), clamped to 0–1. The Max(…,1)
            /// keeps a small or zero range from dividing by zero or inflating the result. Example:
            /// time alive 12 against a ceiling of 15 gives 0.8.
            /// </summary>
            public void GetRatingNormalized(out float avgTimeAliveNormalized, out float itemQualityNormalized, out float mapUsageNormalized, out float decorationScoreNormalized) {
                avgTimeAliveNormalized = (GetAvgTimeAlive() - GetAvgTimeAliveMin()) / Mathf.Max(GetAvgTimeAliveMax() - GetAvgTimeAliveMin(), 1f);
                avgTimeAliveNormalized = Mathf.Clamp01(avgTimeAliveNormalized);
                itemQualityNormalized = (GetItemQuality() - GetItemQualityMin()) / Mathf.Max(GetItemQualityMax() - GetItemQualityMin(), 1f);
                itemQualityNormalized = Mathf.Clamp01(itemQualityNormalized);
                mapUsageNormalized = (GetMapUsage() - GetMapUsageMin()) / Mathf.Max(GetMapUsageMax() - GetMapUsageMin(), 1f);
                mapUsageNormalized = Mathf.Clamp01(mapUsageNormalized);
                decorationScoreNormalized = (GetDecorationScore() - GetDecorationScoreMin()) / Mathf.Max(GetDecorationScoreMax() - GetDecorationScoreMin(), 1f);
                decorationScoreNormalized = Mathf.Clamp01(decorationScoreNormalized);
            }

            /// <summary>
            /// This is an equal-weight mean of the four normalized parts, so the result also lies
            /// in 0–1. Example: 0.8, 0.5, 0.6 and 1 give 0.725.
            /// </summary>
            public float GetTotalRatingNormalized() {
                GetRatingNormalized(out float avgTimeAliveNormalized, out float itemQualityNormalized, out float mapUsageNormalized, out float decorationScoreNormalized);
                return (avgTimeAliveNormalized / 4f) + (itemQualityNormalized / 4f) + (mapUsageNormalized / 4f) + (decorationScoreNormalized / 4f);
            }

            /// <summary>
            /// Each call records one match. After the eleventh call the first entry is discarded,
            /// keeping the list at most MAX_RATING_COUNT long.
            /// </summary>
            public void AddRating(float avgTimeAlive, float itemQuality, float mapUsage) {
                Arena.ArenaRating.RatingSingle item = new Arena.ArenaRating.RatingSingle() {
                    avgTimeAlive = avgTimeAlive, itemQuality = itemQuality, mapUsage = mapUsage
                };
                this.ratingSingleList.Add(item);
                if (this.ratingSingleList.Count > MAX_RATING_COUNT) {
                    ratingSingleList.RemoveAt(0);
                }
            }

            public float GetAvgTimeAlive() {
                float num = 0f;
                foreach (Arena.ArenaRating.RatingSingle ratingSingle in this.ratingSingleList) {
                    num += ratingSingle.avgTimeAlive;
                }
                // Dividing by Max(count, 1) makes an empty window return 0 instead of NaN. The
                // same rule holds in the two averages below.
                return num / (float) Mathf.Max(this.ratingSingleList.Count, 1);
            }

            public float GetItemQuality() {
                float num = 0f;
                foreach (Arena.ArenaRating.RatingSingle ratingSingle in this.ratingSingleList) {
                    num += ratingSingle.itemQuality;
                }
                return num / (float) Mathf.Max(this.ratingSingleList.Count, 1);
            }

            public float GetMapUsage() {
                float num = 0f;
                foreach (Arena.ArenaRating.RatingSingle ratingSingle in this.ratingSingleList) {
                    num += ratingSingle.mapUsage;
                }
                return num / (float) Mathf.Max(this.ratingSingleList.Count, 1);
            }

            public float GetDecorationScore() => decorationScore;
        }

        #region EnvironmentHandler
        /// <summary>
        /// Keeps the ordered list of environment objects and mirrors their combined effect into the
        /// shared quadrant grid. List positions double as save ids, so the list order must match
        /// between saving and loading.
        /// </summary>
        private class EnvironmentHandler {
            private Arena.EnvironmentQuadrantSystem environmentQuadrantSystem;
            private List<Arena.EnvironmentObject> environmentObjectList;

            public EnvironmentHandler(Arena.EnvironmentQuadrantSystem environmentQuadrantSystem) {
                this.environmentQuadrantSystem = environmentQuadrantSystem;
                this.environmentObjectList = new List<Arena.EnvironmentObject>();
            }

            /// <summary>
            /// Cell values are summed and capped at 100, so one object's share cannot be subtracted
            /// back out. The grid is therefore cleared and rebuilt from the remaining objects.
            /// Removing an object also shifts the ids of every object after it.
            /// </summary>
            public void RemoveEnvironmentObject(Arena.EnvironmentObject environmentObject) {
                environmentObjectList.Remove(environmentObject);
                RefreshEnvironmentQuadrantSystem();
            }

            /// <summary>
            /// A new object is stamped onto the grid immediately without a full refresh, since
            /// adding only increases values. Its save-id function is bound to this handler's list.
            /// </summary>
            public Arena.EnvironmentObject AddEnvironmentObject(MyUtils.PosXY_Int posXY, Arena.EnvironmentObject.Type environmentObjectType) {
                Arena.EnvironmentObject environmentObject = Arena.EnvironmentObject.Create(environmentObjectType, posXY, SaveEnvironmentObjectId);
                environmentObject.AddToEnvironmentQuadrantSystem(environmentQuadrantSystem);
                this.environmentObjectList.Add(environmentObject);
                return environmentObject;
            }

            /// <summary>
            /// The id is the list index produced by SaveEnvironmentObjectId, so an id out of range
            /// throws.
            /// </summary>
            public Arena.EnvironmentObject LoadEnvironmentObjectId(int id) => environmentObjectList[id];
            /// <summary>
            /// IndexOf returns -1 for an object not in this list.
            /// </summary>
            private int SaveEnvironmentObjectId(Arena.EnvironmentObject environmentObject) => environmentObjectList.IndexOf(environmentObject);

            private void RefreshEnvironmentQuadrantSystem() {
                environmentQuadrantSystem.ResetEnvironmentValue();
                foreach (Arena.EnvironmentObject arenaEnvironmentObject in environmentObjectList) {
                    arenaEnvironmentObject.AddToEnvironmentQuadrantSystem(environmentQuadrantSystem);
                }
            }

            public float GetAverageEnvironmentValueNormalized() => environmentQuadrantSystem.GetAverageEnvironmentValueNormalized();

            #region Save / Load
            [Serializable]
            private struct SaveObject {
                public string environmentObjectListSave;
            }

            private SaveObject GetSaveObject() => new SaveObject() {
                environmentObjectListSave = MyUtils.Save_List_Json(environmentObjectList, Arena.EnvironmentObject.Save_Static),
            };

            public string Save() => JsonUtility.ToJson(GetSaveObject());

            /// <summary>
            /// An empty save string becomes "{}", so FromJson yields a default SaveObject instead
            /// of failing on empty input.
            /// </summary>
            public void Load(string saveJson) {
                if (string.IsNullOrEmpty(saveJson)) {
                    saveJson = "{}";
                }
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // The loaded list replaces the current one entirely. The grid is then rebuilt from
                // scratch, so values from any earlier objects do not linger.
                environmentObjectList = MyUtils.Load_List_Json(saveObject.environmentObjectListSave, save => {
                    return Arena.EnvironmentObject.Load_Static(save, SaveEnvironmentObjectId);
                });

                RefreshEnvironmentQuadrantSystem();
            }
            #endregion
        }

        /// <summary>
        /// A one-cell building piece that places an environment object on the building grid and
        /// blocks pathfinding there. The base and placed-item objects below add no pathfinding
        /// walls.
        /// </summary>
        private class EnvironmentBuildingObject : BuildingObject {
            private Arena.EnvironmentObject environmentObject;
            private Arena.EnvironmentObject.Type environmentObjectType;

            /// <summary>
            /// The environment object itself is not set here; callers must call
            /// SetEnvironmentObject before Save, because saving reads its id.
            /// </summary>
            public EnvironmentBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, Arena.EnvironmentObject.Type environmentObjectType) {
                this.Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, BuildingObject.Dir.Right);
                this.environmentObjectType = environmentObjectType;
                int[,] gridInfo = this.GetGridInfo(this.dir);
                buildingQuadrantSystem.AddObjectWithSize(this.quadrantPosition, this, BuildingObject.GetSize(gridInfo));
                BuildingObject.ApplyPathfindingWalls(pathfinding, this.quadrantPosition, BuildingObject.GetPathfindingWalls(gridInfo));
            }

            public override BuildingObject.Type GetBuildingObjectType() {
                return BuildingObject.Type.Arena_EnvironmentObject;
            }

            /// <summary>
            /// The stored type is overwritten from the linked object, so the two cannot disagree
            /// after linking.
            /// </summary>
            public void SetEnvironmentObject(Arena.EnvironmentObject environmentObject) {
                this.environmentObject = environmentObject;
                environmentObjectType = environmentObject.GetEnvironmentObjectType();
            }

            public Arena.EnvironmentObject GetEnvironmentObject() => environmentObject;
            public Arena.EnvironmentObject.Type GetEnvironmentObjectType() => environmentObjectType;

            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(BuildingObject.Dir dir) => GetGridInfo_Static(dir);
            /// <summary>
            /// The footprint is a single all-zero cell, rotated by the direction; all three
            /// building object types in this file share this 1x1 footprint.
            /// </summary>
            public static int[,] GetGridInfo_Static(BuildingObject.Dir dir) => BuildingObject.RotateGrid(new int[1, 1], dir);

            #region Save / Load
            [Serializable]
            private struct SaveObject {
                public string type;
                public BuildingObject.BaseSaveObject baseSaveObject;

                public int environmentObjectId;
                public Arena.EnvironmentObject.Type environmentObjectType;
            }

            private SaveObject GetSaveObject() => new SaveObject() {
                type = this.GetType().Name,
                baseSaveObject = base.GetBaseSaveObject(),
                environmentObjectId = environmentObject.SaveId(),
                environmentObjectType = environmentObjectType,
            };

            public override string Save() => JsonUtility.ToJson(GetSaveObject());

            /// <summary>
            /// The piece is rebuilt from the saved position and type first. The environment object
            /// is looked up by its saved id inside a link action registered with ObjectReferences.
            /// </summary>
            public static Arena.EnvironmentBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                Arena.EnvironmentBuildingObject environmentBuildingObject = new Arena.EnvironmentBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, saveObject.environmentObjectType);
                objectReferences.AddLinkReferenceAction(() => {
                    environmentBuildingObject.SetEnvironmentObject(objectReferences.GetEnvironmentObject(saveObject.environmentObjectId));
                });
                return environmentBuildingObject;
            }
            #endregion

        }

        /// <summary>
        /// A grid of capped integer values, one per quadrant cell. Environment objects add falloff
        /// values into it, and the grid can report each cell or the whole-grid average as 0–1.
        /// </summary>
        public class EnvironmentQuadrantSystem : QuadrantSystem<Arena.EnvironmentQuadrantSystem.EnvironmentSingle, Arena.EnvironmentQuadrantSystem.EnvironmentObject> {

            public class EnvironmentSingle : QuadrantSystemSingle<Arena.EnvironmentQuadrantSystem.EnvironmentObject> {
                public EnvironmentSingle() { }
                public override void Start() => obj = new Arena.EnvironmentQuadrantSystem.EnvironmentObject();
                /// <summary>
                /// Cells with a positive value get a red-to-green color from their normalized
                /// value; cells at zero return null.
                /// </summary>
                public Color? GetColor() {
                    if (obj.GetEnvironmentValueNormalized() > 0f) {
                        return CodeMonkey.Utils.UtilsClass.GetRedGreenColor(obj.GetEnvironmentValueNormalized());
                    }
                    return null;
                }
            }

            public class EnvironmentObject {
                /// <summary>
                /// Values are capped here, so a cell reaches at most 1.0 when normalized, however
                /// many objects overlap it.
                /// </summary>
                private const int MAX_VALUE = 100;

                public int environmentValue;

                public EnvironmentObject() { }
                public void ResetValue() => environmentValue = 0;
                /// <summary>
                /// Values add up across objects until they reach the cap: 60 + 60 gives 100, not
                /// 120.
                /// </summary>
                public void AddEnvironmentValue(int addEnvironmentValue) {
                    this.environmentValue += addEnvironmentValue;
                    if (environmentValue > MAX_VALUE) {
                        environmentValue = MAX_VALUE;
                    }
                }
                public float GetEnvironmentValueNormalized() => ((float)environmentValue * 1f) / MAX_VALUE;
            }

            public EnvironmentQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY) { }

            /// <summary>
            /// Stamps a diamond of cells with Manhattan distance below totalRange. Cells within
            /// fullValueRange get the full value; each step beyond that subtracts a fixed
            /// reduction. Example with 60, 1, 20: the reduction is round(60/19) = 3, so distance 5
            /// gets 60 - 3*4 = 48 and distance 19 gets 6.
            /// </summary>
            public void AddEnvironmentValue(MyUtils.PosXY_Int posXY, int environmentValue, int fullValueRange, int totalRange) {
                int useToHalfReduceFullValue = Mathf.RoundToInt((float)environmentValue * 1f / (float)(totalRange - fullValueRange));
                for (int xOffset = 0; xOffset < totalRange; xOffset++) {
                    // Limiting yOffset to totalRange - xOffset keeps xOffset + yOffset below
                    // totalRange, which is what makes the stamped area a diamond.
                    for (int yOffset = 0; yOffset < totalRange - xOffset; yOffset++) {
                        int range = xOffset + yOffset;
                        int envValue = environmentValue;
                        if (range > fullValueRange) {
                            envValue -= useToHalfReduceFullValue * (range - fullValueRange);
                        }
                        // The value only shrinks as yOffset grows, so once it reaches zero the
                        // rest of this column is skipped.
                        if (envValue <= 0) {
                            break;
                        }
                        // One quarter of the diamond is computed and mirrored into the other
                        // three. The xOffset > 0 and yOffset > 0 checks keep cells on the axes
                        // from being added twice.
                        GetSingle(posXY.x + xOffset, posXY.y + yOffset).GetObject().AddEnvironmentValue(envValue);
                        if (xOffset > 0) GetSingle(posXY.x - xOffset, posXY.y + yOffset).GetObject().AddEnvironmentValue(envValue);
                        if (yOffset > 0) {
                            GetSingle(posXY.x + xOffset, posXY.y - yOffset).GetObject().AddEnvironmentValue(envValue);
                            if (xOffset > 0) GetSingle(posXY.x - xOffset, posXY.y - yOffset).GetObject().AddEnvironmentValue(envValue);
                        }
                    }
                }
            }

            /// <summary>
            /// Clears every cell to zero; EnvironmentHandler follows this by re-stamping all
            /// objects.
            /// </summary>
            public void ResetEnvironmentValue() {
                foreach (Arena.EnvironmentQuadrantSystem.EnvironmentSingle environmentSingle in GetSingleList()) {
                    environmentSingle.GetObject().ResetValue();
                }
            }

            /// <summary>
            /// Sums the normalized value of every cell and divides by the cell count. On a 10x10
            /// grid with one cell at 100 and the rest at 0, the average is 0.01.
            /// </summary>
            public float GetAverageEnvironmentValueNormalized() {
                float total = 0f;
                for (int x = 0; x < GetWidth(); x++) {
                    for (int y = 0; y < GetHeight(); y++) {
                        total += GetEnvironmentValueNormalized(x, y);
                    }
                }
                return total / (GetWidth() * GetHeight());
            }

            public float GetEnvironmentValueNormalized(int x, int y) => GetSingle(x, y).GetObject().GetEnvironmentValueNormalized();

        }

        private static class EnvironmentObject_Static {
            /// <summary>
            /// Finds the nested type of EnvironmentObject whose name equals the enum name and
            /// invokes its static CreateVisual with these two arguments. If no type matches,
            /// nothing is created. A matching type without a public CreateVisual makes GetMethod
            /// return null and the call throw.
            /// </summary>
            public static void CreateVisual(Arena.EnvironmentBuildingObject environmentBuildingObject, Arena.EnvironmentObject.Type environmentObjectType) {
                string environmentObjectTypeString = environmentObjectType.ToString();
                foreach (System.Type type in Arena.EnvironmentObject.subTypeArr) {
                    if (type.Name == environmentObjectTypeString) {
                        type.GetMethod("CreateVisual").Invoke(null, new object[2] {
                            environmentBuildingObject,
                            environmentObjectType,
                        });
                        break;
                    }
                }
            }
        }
        public class EnvironmentObject {

            /// <summary>
            /// GetNestedTypes with no flags returns only public nested types, so only those can be
            /// matched by name in Create and CreateVisual.
            /// </summary>
            public static System.Type[] subTypeArr = typeof(Arena.EnvironmentObject).GetNestedTypes();

            public enum Type {
                Cone,
                Bottle,
                Pole,
                Pole_2,
                Crate,
                Barrel,
                Flag,
                Flag_2,
            }

            /// <summary>
            /// This function is supplied by EnvironmentHandler and returns the object's index in
            /// its list, which serves as the save id.
            /// </summary>
            private Func<Arena.EnvironmentObject, int> saveIdFunc;

            private Arena.EnvironmentObject.Type environmentObjectType;
            protected MyUtils.PosXY_Int quadrantPosition;
            
            private EnvironmentObject(Arena.EnvironmentObject.Type environmentObjectType, MyUtils.PosXY_Int quadrantPosition, Func<Arena.EnvironmentObject, int> saveIdFunc) {
                this.environmentObjectType = environmentObjectType;
                this.quadrantPosition = quadrantPosition;
                this.saveIdFunc = saveIdFunc;
            }

            /// <summary>
            /// Picks the nested type named like the enum value and calls its public constructor
            /// with these three parameter types. When no nested type has that name, a plain
            /// EnvironmentObject is returned. A match without such a constructor makes
            /// GetConstructor return null and the call throw.
            /// </summary>
            public static Arena.EnvironmentObject Create(Arena.EnvironmentObject.Type environmentObjectType, MyUtils.PosXY_Int quadrantPosition, Func<Arena.EnvironmentObject, int> saveIdFunc) {
                string environmentObjectTypeString = environmentObjectType.ToString();
                foreach (System.Type type in Arena.EnvironmentObject.subTypeArr) {
                    if (type.Name == environmentObjectTypeString) {
                        Arena.EnvironmentObject instance = (Arena.EnvironmentObject)type.GetConstructor(new System.Type[] {
                            typeof(Arena.EnvironmentObject.Type),
                            typeof(MyUtils.PosXY_Int),
                            typeof(Func<Arena.EnvironmentObject, int>),
                        }).Invoke(new object[3] {
                            environmentObjectType,
                            quadrantPosition,
                            saveIdFunc,
                        });
                        return instance;
                    }
                }
                return new Arena.EnvironmentObject(environmentObjectType, quadrantPosition, saveIdFunc);
            }

            /// <summary>
            /// Pole_2 and Flag_2 reuse their base localization key with " 2" appended. Any unlisted
            /// value falls through to the Cone name.
            /// </summary>
            public static string GetNameString(Arena.EnvironmentObject.Type environmentObjectType) {
                switch (environmentObjectType) {
                    case Arena.EnvironmentObject.Type.Cone: default: return BRT_Localization.GetString(BRT_Localization.Key.Cone);
                    case Arena.EnvironmentObject.Type.Bottle: return BRT_Localization.GetString(BRT_Localization.Key.Bottle);
                    case Arena.EnvironmentObject.Type.Pole: return BRT_Localization.GetString(BRT_Localization.Key.Pole);
                    case Arena.EnvironmentObject.Type.Pole_2: return BRT_Localization.GetString(BRT_Localization.Key.Pole) + " 2";
                    case Arena.EnvironmentObject.Type.Crate: return BRT_Localization.GetString(BRT_Localization.Key.Crate);
                    case Arena.EnvironmentObject.Type.Barrel: return BRT_Localization.GetString(BRT_Localization.Key.Barrel);
                    case Arena.EnvironmentObject.Type.Flag: return BRT_Localization.GetString(BRT_Localization.Key.Flag);
                    case Arena.EnvironmentObject.Type.Flag_2: return BRT_Localization.GetString(BRT_Localization.Key.Flag) + " 2";
                }
            }

            
            public Arena.EnvironmentObject.Type GetEnvironmentObjectType() => environmentObjectType;
            /// <summary>
            /// The default stamp adds 60 at the object's cell with full value up to distance 1 and
            /// falloff out to distance 19. It is virtual, so nested types can stamp differently.
            /// </summary>
            public virtual void AddToEnvironmentQuadrantSystem(Arena.EnvironmentQuadrantSystem environmentQuadrantSystem) {
                environmentQuadrantSystem.AddEnvironmentValue(quadrantPosition + new MyUtils.PosXY_Int(0, 0), 60, 1, 20);
            }

            public int SaveId() => saveIdFunc(this);

            #region Save / Load
            [Serializable]
            private struct SaveObject {
                public Arena.EnvironmentObject.Type environmentObjectType;
                public MyUtils.PosXY_Int quadrantPosition;
            }

            /// <summary>
            /// Only the type and position are saved. The save-id function is not serialized and is
            /// supplied again on load.
            /// </summary>
            private SaveObject GetSaveObject() => new SaveObject() {
                environmentObjectType = environmentObjectType,
                quadrantPosition = quadrantPosition,
            };

            public static string Save_Static(Arena.EnvironmentObject environmentObject) => environmentObject.Save();
            public string Save() => JsonUtility.ToJson(GetSaveObject());

            /// <summary>
            /// The save-id function passed in is attached to the loaded object, so SaveId works
            /// against the new handler's list.
            /// </summary>
            public static Arena.EnvironmentObject Load_Static(string saveJson, Func<Arena.EnvironmentObject, int> saveIdFunc) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                return new Arena.EnvironmentObject(saveObject.environmentObjectType, saveObject.quadrantPosition, saveIdFunc);
            }
            #endregion

            
        }
        #endregion

        #region BasePosition
        private partial class BasePositionBuildingObject : BuildingObject {

            /// <summary>
            /// Claims a 1x1 cell on the building grid for a team's base. Unlike
            /// EnvironmentBuildingObject, it applies no pathfinding walls.
            /// </summary>
            public BasePositionBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, Arena.ArenaTeam arenaTeam) {
                this.Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, BuildingObject.Dir.Right);
                this.arenaTeam = arenaTeam;
                int[,] gridInfo = GetGridInfo(dir);
                buildingQuadrantSystem.AddObjectWithSize(quadrantPosition, this, BuildingObject.GetSize(gridInfo));
            }

            public override BuildingObject.Type GetBuildingObjectType() {
                return BuildingObject.Type.Arena_Base;
            }

            public Arena.ArenaTeam GetArenaTeam() => arenaTeam;

            public override void RemoveObject() {
                base.RemoveObject();
            }
            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(BuildingObject.Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(BuildingObject.Dir dir) => BuildingObject.RotateGrid(new int[1, 1], dir);

            #region Save / Load

            [Serializable]
            private struct SaveObject {
                public string type;
                public BuildingObject.BaseSaveObject baseSaveObject;

                /// <summary>
                /// The team is saved directly in the save object, so loading needs no id lookup for
                /// it.
                /// </summary>
                public Arena.ArenaTeam arenaTeam;
            }

            private BasePositionBuildingObject.SaveObject GetSaveObject() => new BasePositionBuildingObject.SaveObject() {
                type = this.GetType().Name,
                baseSaveObject = GetBaseSaveObject(),
                arenaTeam = arenaTeam,
            };

            public override string Save() => JsonUtility.ToJson(GetSaveObject());

            public static Arena.BasePositionBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                Arena.BasePositionBuildingObject basePositionBuildingObject = new Arena.BasePositionBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, saveObject.arenaTeam);
                objectReferences.AddLinkReferenceAction(() => {
                });
                return basePositionBuildingObject;
            }
            #endregion
        }
        #endregion

        #region ArenaPlacedItems

        /// <summary>
        /// A one-cell building piece holding a placed item. It is walkable and can be shot over and
        /// crouched behind, and it adds no pathfinding walls.
        /// </summary>
        private class ArenaPlacedItemBuildingObject : Park.BuildingObject, Arena.IArenaBuilding {
            private Arena.ArenaPlacedItem arenaPlacedItem;

            /// <summary>
            /// The item may be null here; Load passes null and sets the item later through its link
            /// action.
            /// </summary>
            public ArenaPlacedItemBuildingObject(BuildingComplete arenaBuildingComplete, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, Vector3 worldPosition, Arena.ArenaPlacedItem arenaPlacedItem) {
                this.Setup(buildingQuadrantSystem, buildingQuadrantSystem.GetQuadrantPositionFromWorld(worldPosition), worldPosition, BuildingObject.Dir.Right);
                this.arenaPlacedItem = arenaPlacedItem;
                int[,] gridInfo = this.GetGridInfo(this.dir);
                buildingQuadrantSystem.AddObjectWithSize(this.quadrantPosition, this, BuildingObject.GetSize(gridInfo));
            }

            public override BuildingObject.Type GetBuildingObjectType() {
                return BuildingObject.Type.Arena_PlacedItem;
            }

            public event EventHandler OnSetArenaPlacedItem;

            public Arena.ArenaPlacedItem GetArenaPlacedItem() => arenaPlacedItem;
            public void SetArenaPlacedItem(Arena.ArenaPlacedItem arenaPlacedItem) {
                this.arenaPlacedItem = arenaPlacedItem;
            }
            public bool IsWalkable() => true;
            public bool CanShootOver() => true;
            public bool CanShootCrouch() => true;
            public override int[,] GetGridInfo() => GetGridInfo_Static(dir);
            public override int[,] GetGridInfo(BuildingObject.Dir dir) => GetGridInfo_Static(dir);
            public static int[,] GetGridInfo_Static(BuildingObject.Dir dir) => BuildingObject.RotateGrid(new int[1, 1], dir);

            #region Save / Load
            [Serializable]
            private struct SaveObject {
                public string type;
                public BuildingObject.BaseSaveObject baseSaveObject;

                public int arenaPlacedItemId;
            }

            /// <summary>
            /// Reads the item's save id, so the item must be set before saving.
            /// </summary>
            private ArenaPlacedItemBuildingObject.SaveObject GetSaveObject() => new ArenaPlacedItemBuildingObject.SaveObject() {
                type = this.GetType().Name,
                baseSaveObject = GetBaseSaveObject(),
                arenaPlacedItemId = arenaPlacedItem.SaveId(),
            };

            public override string Save() => JsonUtility.ToJson(GetSaveObject());

            /// <summary>
            /// The object is built with no item first; the item is looked up by its saved id inside
            /// a link action registered with ObjectReferences.
            /// </summary>
            public static Arena.ArenaPlacedItemBuildingObject Load(string saveJson, BuildingQuadrantSystem buildingQuadrantSystem, V_IPathfinding pathfinding, ObjectReferences objectReferences) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                Arena.ArenaPlacedItemBuildingObject arenaPlacedItemBuildingObject = new Arena.ArenaPlacedItemBuildingObject(objectReferences.arenaBuildingComplete, buildingQuadrantSystem, pathfinding, saveObject.baseSaveObject.worldPosition, null);
                objectReferences.AddLinkReferenceAction(() => {
                    arenaPlacedItemBuildingObject.SetArenaPlacedItem(objectReferences.GetArenaPlacedItem(saveObject.arenaPlacedItemId));
                });
                return arenaPlacedItemBuildingObject;
            }
            #endregion
        }

        #endregion
    }
}
