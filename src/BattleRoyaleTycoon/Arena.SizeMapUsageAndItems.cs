/*
 * Sizes, classifies and prices arenas, tracks where guests stand and shoot on a coarse grid, and
 * manages the items inside an arena. The static helpers map a game mode plus a grid area, or a
 * layout score, onto size and layout categories and their localized labels. The quadrant system
 * keeps a rolling five-round usage score per cell that feeds both an average and a coloured debug
 * overlay. Placed items are saved as JSON and get their visuals only between StartArenaFight and
 * EndArenaFight. The items handler keeps one TransportManager request per slot and re-requests
 * whenever a slot is emptied, until it is destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon
{
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building
    {
        /// <summary>
        /// Gives the allowed grid area range for a mode and size. Sizes with no case in a mode's
        /// inner switch, such as Duel Large or ArenaSize.Any, keep the starting 350 to 9999 range.
        /// </summary>
        public static void GetAreaMinMax(GameMode.Type arenaGameModeType, ArenaSize arenaSize, out int minArea, out int maxArea)
        {
            // These defaults survive only when the inner switch has no case for the requested
            // size.
            maxArea = 9999;
            minArea = 350;
            switch (arenaGameModeType)
            {
                // Duel shares its branch with default, so any mode not listed below also gets the
                // Duel ranges.
                case GameMode.Type.Duel:
                default:
                    switch (arenaSize)
                    {
                        case ArenaSize.Small:
                            minArea = 350; maxArea = 550; break;
                        case ArenaSize.Medium:
                            minArea = 550; maxArea = 1000; break;
                    }
                    break;
                case GameMode.Type.CaptureTheFlag:
                    switch (arenaSize)
                    {
                        case ArenaSize.Small:
                            minArea = 500; maxArea = 800; break;
                        case ArenaSize.Medium:
                            minArea = 800; maxArea = 1500; break;
                        case ArenaSize.Large:
                            minArea = 1500; maxArea = 2200; break;
                    }
                    break;
                // TeamDeathmatch Small and Medium share the 1000 to 1500 range.
                case GameMode.Type.TeamDeathmatch:
                    switch (arenaSize)
                    {
                        case ArenaSize.Small:
                            minArea = 1000; maxArea = 1500; break;
                        case ArenaSize.Medium:
                            minArea = 1000; maxArea = 1500; break;
                        case ArenaSize.Large:
                            minArea = 1500; maxArea = 2200; break;
                    }
                    break;
                // BattleRoyale Small and Medium share the 1800 to 2200 range.
                case GameMode.Type.BattleRoyale:
                    switch (arenaSize)
                    {
                        case ArenaSize.Small:
                            minArea = 1800; maxArea = 2200; break;
                        case ArenaSize.Medium:
                            minArea = 1800; maxArea = 2200; break;
                        case ArenaSize.Large:
                            minArea = 2200; maxArea = 3000; break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the size from the grid's width and height, so the area used is the number of grid
        /// cells.
        /// </summary>
        private static ArenaSize GetArenaSize(GameMode.Type arenaGameModeType, Park.BuildingQuadrantSystem buildingQuadrantSystem) => GetArenaSize(arenaGameModeType, new MyUtils.PosXY_Int(buildingQuadrantSystem.GetWidth(), buildingQuadrantSystem.GetHeight()));

        /// <summary>
        /// Classifies an arena by the product of its sides. Each threshold is inclusive. For
        /// example, a 30 by 40 TeamDeathmatch grid gives an area of 1200, which is at most 1500, so
        /// it is Medium. TeamDeathmatch and BattleRoyale never return Small here.
        /// </summary>
        public static ArenaSize GetArenaSize(GameMode.Type arenaGameModeType, MyUtils.PosXY_Int size)
        {
            // Plain int multiply; both sides are grid cell counts.
            int area = size.x * size.y;

            switch (arenaGameModeType)
            {
                case GameMode.Type.Duel:
                default:
                    if (area <= DUEL_ARENA_SIZE_MAX_SMALL) return ArenaSize.Small;
                    else return ArenaSize.Medium;
                case GameMode.Type.CaptureTheFlag:
                    if (area <= CTF_ARENA_SIZE_MAX_SMALL) return ArenaSize.Small;
                    else if (area <= 1500) return ArenaSize.Medium;
                    else return ArenaSize.Large;
                case GameMode.Type.TeamDeathmatch:
                    if (area <= 1500) return ArenaSize.Medium;
                    else return ArenaSize.Large;
                case GameMode.Type.BattleRoyale:
                    if (area <= 2200) return ArenaSize.Medium;
                    else return ArenaSize.Large;
            }
        }

        public static string GetArenaSizeString(ArenaSize arenaSize)
        {
            switch (arenaSize)
            {
                // Any and every unlisted value share the "Any" label.
                case ArenaSize.Any: default: return BRT_Localization.GetString(BRT_Localization.Key.Any);
                case ArenaSize.Small: return BRT_Localization.GetString(BRT_Localization.Key.Small);
                case ArenaSize.Medium: return BRT_Localization.GetString(BRT_Localization.Key.Medium);
                case ArenaSize.Large: return BRT_Localization.GetString(BRT_Localization.Key.Large);
            }
        }

        /// <summary>
        /// Reduces wall distance and line of sight to one 0 to 1 score scaled by the longer map
        /// side, then buckets it. For example, with a 40 by 30 map the bounds are 24 and 48. With a
        /// wall distance of 20 and a line of sight of 30, the score is 50 / 1.7 ≈ 29.4, normalised
        /// to (29.4 - 24) / 24 ≈ 0.23, which gives Closed.
        /// </summary>
        public static ArenaLayout GetArenaLayout(int arenaWidth, int arenaHeight, float avgDistanceToWall, float avgLineOfSightScore, GameMode.Type gameModeType)
        {
            float arenaLayoutScore = 0f;

            // The bounds are relative to the longer side, so the same raw distances read as more
            // open on a smaller map.
            int maxMapSide = Mathf.Max(arenaWidth, arenaHeight);
            float minScore = maxMapSide * 0.6f;
            float maxScore = maxMapSide * 1.2f;

            arenaLayoutScore = (avgDistanceToWall + avgLineOfSightScore) / 1.7f;

            arenaLayoutScore = (arenaLayoutScore - minScore) / (maxScore - minScore);
            // Values below 0.6 times the side clamp to 0 and values above 1.2 times the side clamp
            // to 1, so very small or very large raw values still land in a bucket.
            arenaLayoutScore = Mathf.Clamp01(arenaLayoutScore);


            float closedMaxThreshold = 0.32f;
            float balancedMaxThreshold = 0.69f;

            // Duel raises the balanced ceiling, so a Duel arena is Open only when its clamped
            // score is at least 0.98.
            if (gameModeType == GameMode.Type.Duel) balancedMaxThreshold = 0.98f;

            if (arenaLayoutScore < closedMaxThreshold)
            {
                return ArenaLayout.Closed;
            }
            else if (arenaLayoutScore < balancedMaxThreshold)
            {
                return ArenaLayout.Balanced;
            }
            else
            {
                return ArenaLayout.Open;
            }
        }

        public static string GetArenaLayoutString(ArenaLayout arenaLayout)
        {
            switch (arenaLayout)
            {
                case ArenaLayout.Any: default: return BRT_Localization.GetString(BRT_Localization.Key.Any);
                case ArenaLayout.Open: return BRT_Localization.GetString(BRT_Localization.Key.Open);
                case ArenaLayout.Balanced: return BRT_Localization.GetString(BRT_Localization.Key.Balanced);
                case ArenaLayout.Closed: return BRT_Localization.GetString(BRT_Localization.Key.Closed);
            }
        }

        /// <summary>
        /// Small, Any and any other unlisted size all fall to the default price of 1999.
        /// </summary>
        public static int GetArenaBaseGoldCostAmount(ArenaSize arenaSize)
        {
            switch (arenaSize)
            {
                case ArenaSize.Small: default: return 1999;
                case ArenaSize.Medium: return 2499;
                case ArenaSize.Large: return 2999;
            }
        }



        /// <summary>
        /// Holds a guest together with its arena AI logic object.
        /// </summary>
        private class GuestTuple
        {
            public Guest guest;
            public V_ObjectLogic_GuestArenaAI guestArenaAI;
        }

        /// <summary>
        /// Holds a worker together with its arena AI logic object.
        /// </summary>
        private class WorkerTuple
        {
            public Worker worker;
            public V_ObjectLogic_WorkerArenaAI workerArenaAI;
        }


        /// <summary>
        /// A grid over the arena bounds. Each cell accumulates guest presence and shots crossing
        /// it, per round. NewRound must run before a round's ticks so every cell knows which of its
        /// five slots to fill.
        /// </summary>
        private class MapUsageQuadrantSystem : QuadrantSystem<MapUsageQuadrantSystem.MapUsageSingle, MapUsageQuadrantSystem.MapUsageObject>
        {

            /// <summary>
            /// One grid cell; its MapUsageObject holds the per-round scores.
            /// </summary>
            public class MapUsageSingle : QuadrantSystemSingle<MapUsageObject>
            {
                private Action cleanUpFunc;
                private bool DEBUG_isCleanedUp;

                public override void Start()
                {
                    // One slot per round in the rolling window of ROUND_INDEX_MAX rounds.
                    obj = new MapUsageObject(ROUND_INDEX_MAX);
                }

                public void NewRound(int roundIndex, bool addScoreToAllIndexes)
                {
                    obj.NewRound(roundIndex, addScoreToAllIndexes);
                }

                public override void CleanUp()
                {
                    cleanUpFunc?.Invoke();
                    DEBUG_isCleanedUp = true;
                }

                public void AddGuestAliveTick()
                {
                    obj.AddGuestAliveTick();
                }

                public void AddGuestShootingOverTick()
                {
                    obj.AddGuestShootingOverTick();
                }

                /// <summary>
                /// Colours the cell by its score averaged over all five round slots.
                /// </summary>
                public Color GetMapUsageColor()
                {
                    float score = obj.GetAvgScore();
                    return GetMapUsageColor(score);
                }

                /// <summary>
                /// Thresholds apply in order. A score of 0 or below is black, below 10 is red,
                /// below 30 is yellow, and anything else is green. For example, an average of 14 is
                /// yellow.
                /// </summary>
                public static Color GetMapUsageColor(float score)
                {
                    if (score <= 0) return Color.black;
                    if (score < COLOR_RED_MAX_VALUE) return Color.red;
                    if (score < COLOR_YELLOW_MAX_VALUE) return Color.yellow;

                    return Color.green;
                }
            }

            /// <summary>
            /// Per-cell ring of round scores. Only the current slot is written, or all slots during
            /// the very first round.
            /// </summary>
            public class MapUsageObject
            {

                public List<int> scoreRoundList;

                private int roundIndex;
                private bool addScoreToAllIndexes;

                public MapUsageObject(int scoreRoundListCount)
                {
                    scoreRoundList = new List<int>();
                    for (int i = 0; i < scoreRoundListCount; i++)
                    {
                        scoreRoundList.Add(0);
                    }
                }

                /// <summary>
                /// Zeroes the slot about to be reused. After five rounds this drops the oldest
                /// round's score, so the list always covers the latest five rounds.
                /// </summary>
                public void NewRound(int roundIndex, bool addScoreToAllIndexes)
                {
                    this.roundIndex = roundIndex;
                    this.addScoreToAllIndexes = addScoreToAllIndexes;
                    scoreRoundList[roundIndex] = 0;
                }

                /// <summary>
                /// Adds one point per tick, capped at SINGLE_MAX_SCORE (50) per slot. On the first
                /// round every slot gets the point, so the average is not pulled down by four empty
                /// slots.
                /// </summary>
                public void AddGuestAliveTick()
                {
                    if (addScoreToAllIndexes)
                    {
                        for (int i = 0; i < scoreRoundList.Count; i++)
                        {
                            scoreRoundList[i]++;
                            if (scoreRoundList[i] > SINGLE_MAX_SCORE) scoreRoundList[i] = SINGLE_MAX_SCORE;
                        }
                    }
                    else
                    {
                        scoreRoundList[roundIndex]++;
                        if (scoreRoundList[roundIndex] > SINGLE_MAX_SCORE) scoreRoundList[roundIndex] = SINGLE_MAX_SCORE;
                    }
                }

                /// <summary>
                /// Same counting and cap as the alive tick, so a shot over a cell weighs the same
                /// as a guest standing in it for one tick.
                /// </summary>
                public void AddGuestShootingOverTick()
                {
                    if (addScoreToAllIndexes)
                    {
                        for (int i = 0; i < scoreRoundList.Count; i++)
                        {
                            scoreRoundList[i]++;
                            if (scoreRoundList[i] > SINGLE_MAX_SCORE) scoreRoundList[i] = SINGLE_MAX_SCORE;
                        }
                    }
                    else
                    {
                        scoreRoundList[roundIndex]++;
                        if (scoreRoundList[roundIndex] > SINGLE_MAX_SCORE) scoreRoundList[roundIndex] = SINGLE_MAX_SCORE;
                    }
                }

                /// <summary>
                /// Average over all slots, in the range 0 to 50. For example, [50, 20, 0, 0, 0]
                /// averages to 14.
                /// </summary>
                public float GetAvgScore()
                {
                    float sum = 0f;
                    foreach (int score in scoreRoundList)
                    {
                        sum += score;
                    }
                    // The list is built with ROUND_INDEX_MAX entries, so the count is never zero
                    // here.
                    return sum / scoreRoundList.Count;
                }
            }


            public const float TICK_TIMER = 0.2f;
            private const int ROUND_INDEX_MAX = 5;
            private const int SINGLE_MAX_SCORE = 50;

            private const float COLOR_RED_MAX_VALUE = 10;
            private const float COLOR_YELLOW_MAX_VALUE = 30;
            private const float COLOR_GREEN_MAX_VALUE = 50;

            private int roundIndex;
            private int totalRoundCount;
            private bool addScoreToAllIndexes;
            private Action destroyVisualsAction;

            /// <summary>
            /// A roundIndex of -1 makes the first NewRound land on slot 0.
            /// </summary>
            public MapUsageQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY)
            {
                roundIndex = -1;
                totalRoundCount = 0;
            }

            /// <summary>
            /// Picks square cells of about 20 units that tile the bounds on both axes, taking the
            /// smaller of the two fitted sizes. For example, a 50 by 30 area gives ceil(2.5) = 3
            /// columns of 16.67 and ceil(1.5) = 2 rows of 15, so the cell size is 15.
            /// </summary>
            public static MapUsageQuadrantSystem Create(Vector3 minXY, Vector3 maxXY)
            {
                float minMaxXDiff = maxXY.x - minXY.x;
                float minMaxYDiff = maxXY.y - minXY.y;
                float quadrantSizeGoal = 20f;
                float amountCountXFloat = Mathf.Ceil(minMaxXDiff / quadrantSizeGoal);
                float quadrantXSize = minMaxXDiff / amountCountXFloat;
                float amountCountYFloat = Mathf.Ceil(minMaxYDiff / quadrantSizeGoal);
                float quadrantYSize = minMaxYDiff / amountCountYFloat;
                float quadrantSize = quadrantXSize < quadrantYSize ? quadrantXSize : quadrantYSize;

                return new MapUsageQuadrantSystem(quadrantSize, minXY, maxXY);
            }

            /// <summary>
            /// Advances the ring index modulo 5 and pushes it to every cell. Only the first round
            /// ever sets addScoreToAllIndexes, which fills all five slots with that round's data.
            /// </summary>
            public void NewRound()
            {
                roundIndex = (roundIndex + 1) % ROUND_INDEX_MAX;

                totalRoundCount++;
                addScoreToAllIndexes = totalRoundCount == 1;

                foreach (MapUsageSingle mapUsageSingle in GetSingleList())
                {
                    mapUsageSingle.NewRound(roundIndex, addScoreToAllIndexes);
                }
            }

            public void AddGuestAliveTick(Vector3 position)
            {
                MapUsageSingle mapUsageSingle = GetSingle(position);
                mapUsageSingle.AddGuestAliveTick();
            }

            /// <summary>
            /// Credits every cell on the line between shooter and target, not just the endpoints.
            /// </summary>
            public void AddGuestShooting(Vector3 from, Vector3 to)
            {
                List<MapUsageSingle> mapUsageSingleList = GetSingleListLine(from, to);
                foreach (MapUsageSingle mapUsageSingle in mapUsageSingleList)
                {
                    mapUsageSingle.AddGuestShootingOverTick();
                }
            }

            /// <summary>
            /// Averages the cell scores, but skips up to ignoreZeroNodeAmount cells that have a
            /// zero score, so unused border cells need not drag the result down. If every cell is
            /// skipped, amount is 0 and the float division gives NaN.
            /// </summary>
            public float GetAvgQuadrantScore(int ignoreZeroNodeAmount)
            {
                List<MapUsageSingle> list = GetSingleList();

                float score = 0;
                int amount = 0;

                foreach (MapUsageSingle mapUsageSingle in list)
                {
                    if(ignoreZeroNodeAmount > 0 && mapUsageSingle.GetObject().GetAvgScore() == 0f)
                    {
                        ignoreZeroNodeAmount--;
                        continue;
                    }
                    score += mapUsageSingle.GetObject().GetAvgScore();
                    amount++;
                }

                return score / amount;
            }

            /// <summary>
            /// Clears any previous overlay first, so repeated calls do not stack sprites. Each cell
            /// gets a sprite plus a periodic recolouring function. Both destroy calls are chained
            /// into one delegate that HideVisual or the next ShowVisual runs.
            /// </summary>
            public void ShowVisual()
            {
                destroyVisualsAction?.Invoke();
                destroyVisualsAction = null;

                for (int x = 0; x < GetWidth(); x++)
                {
                    for (int y = 0; y < GetHeight(); y++)
                    {
                        // Declared inside the loop, so each lambda captures its own cell and
                        // sprite.
                        MapUsageSingle mapUsageSingle = GetSingle(x, y);

                        World_Sprite visualSprite = World_Sprite.Create(mapUsageSingle.GetCenterPosition(), Vector3.one * GetQuadrantSize(), 500);
                        visualSprite.SetSortingOrder(10);
                        
                        destroyVisualsAction += visualSprite.DestroySelf;

                        FunctionPeriodic functionPeriodic = FunctionPeriodic.Create(() =>
                        {
                            Color mapUsageColor = mapUsageSingle.GetMapUsageColor();
                            // Half alpha keeps the arena visible under the overlay.
                            mapUsageColor.a = 0.5f;
                            visualSprite.SetColor(mapUsageColor);
                        }, null, 0.1f, string.Empty, true, true, false);

                        destroyVisualsAction += functionPeriodic.DestroySelf;
                    }
                }
            }

            public void HideVisual()
            {
                destroyVisualsAction?.Invoke();
                destroyVisualsAction = null;
            }

        }

        
        /// <summary>
        /// Owns the list of placed items. An item's save id is its index in this list, so the list
        /// order is what links saved references back to items.
        /// </summary>
        private class ArenaPlacedItemsHandler
        {
            public List<ArenaPlacedItem> arenaPlacedItemList;

            [Serializable]
            private struct SaveObject
            {
                public string arenaPlacedItemListSave;
            }

            public ArenaPlacedItemsHandler()
            {
                arenaPlacedItemList = new List<ArenaPlacedItem>();
            }

            public void RemoveArenaPlacedItem(ArenaPlacedItem arenaPlacedItem)
            {
                arenaPlacedItemList.Remove(arenaPlacedItem);
            }

            public ArenaPlacedItem AddArenaPlacedItem(Vector3 position, ArenaPlacedItem.Type arenaPlacedItemType)
            {
                ArenaPlacedItem arenaPlacedItem = new ArenaPlacedItem(position, arenaPlacedItemType, SaveArenaPlacedItemId);
                arenaPlacedItemList.Add(arenaPlacedItem);
                return arenaPlacedItem;
            }

            public int GetPlacedItemCount() => arenaPlacedItemList.Count;

            /// <summary>
            /// Counts distinct item types with a linear lookup. For example, two HealthPacks and
            /// one Flashbang give 2.
            /// </summary>
            public int GetPlacedItemVarietyCount()
            {
                List<ArenaPlacedItem.Type> alreadyCounted = new List<ArenaPlacedItem.Type>();
                foreach(ArenaPlacedItem arenaPlacedItem in arenaPlacedItemList)
                {
                    if (alreadyCounted.IndexOf(arenaPlacedItem.GetArenaPlacedItemType()) == -1) alreadyCounted.Add(arenaPlacedItem.GetArenaPlacedItemType());
                }

                return alreadyCounted.Count;
            }

            public void StartArenaFight()
            {
                foreach (ArenaPlacedItem arenaPlacedItem in arenaPlacedItemList)
                {
                    arenaPlacedItem.StartArenaFight();
                }
            }

            /// <summary>
            /// Only removes the visuals. The list stays, so the same items spawn again on the next
            /// StartArenaFight.
            /// </summary>
            public void EndArenaFight()
            {
                foreach (ArenaPlacedItem arenaPlacedItem in arenaPlacedItemList)
                {
                    arenaPlacedItem.DestroySelf();
                }
            }


            /// <summary>
            /// Index lookup; an item not in the list gives -1.
            /// </summary>
            private int SaveArenaPlacedItemId(ArenaPlacedItem arenaPlacedItem)
            {
                return arenaPlacedItemList.IndexOf(arenaPlacedItem);
            }

            /// <summary>
            /// Expects an index produced by SaveArenaPlacedItemId against the same list order.
            /// Throws if it is out of range.
            /// </summary>
            public ArenaPlacedItem LoadArenaPlacedItemId(int id)
            {
                return arenaPlacedItemList[id];
            }

            private SaveObject GetSaveObject()
            {
                SaveObject saveObject = new SaveObject
                {
                    arenaPlacedItemListSave = MyUtils.Save_List_Json(arenaPlacedItemList, ArenaPlacedItem.Save_Static),
                };
                return saveObject;
            }

            public string Save()
            {
                return JsonUtility.ToJson(GetSaveObject());
            }

            public void Load(string saveJson)
            {
                // An empty save becomes an empty JSON object, so FromJson still yields a default
                // SaveObject.
                if (string.IsNullOrEmpty(saveJson)) saveJson = "{}";
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // Replaces the whole list. Each loaded item gets this handler's id function, so
                // ids match the new list order.
                arenaPlacedItemList = MyUtils.Load_List_Json(saveObject.arenaPlacedItemListSave, (string save) => ArenaPlacedItem.Load_Static(save, SaveArenaPlacedItemId));
            }
        }

        /// <summary>
        /// An item placed on the arena floor. It has a scene object and is available only from
        /// StartArenaFight until it is used or destroyed.
        /// </summary>
        public class ArenaPlacedItem
        {
            public enum Type
            {
                HealthPack,
                Flashbang,
                FragGrenade
            }

            /// <summary>
            /// Supplied by the owning handler and not saved; loading passes it back in.
            /// </summary>
            private Func<ArenaPlacedItem, int> saveIdFunc;

            private Type arenaPlacedItemType;
            private Vector3 position;
            private bool isAvailable;

            private GameObject gameObject;

            public ArenaPlacedItem(Vector3 position, Type arenaPlacedItemType, Func<ArenaPlacedItem, int> saveIdFunc)
            {
                this.position = position;
                this.arenaPlacedItemType = arenaPlacedItemType;
                this.saveIdFunc = saveIdFunc;
            }

            public Type GetArenaPlacedItemType() => arenaPlacedItemType;

            public Vector3 GetPosition() => position;

            public bool IsAvailable() => isAvailable;

            /// <summary>
            /// Picking up an item hides it for the rest of the fight. Nothing in this type sets it
            /// available again before the next StartArenaFight.
            /// </summary>
            public void GetUsed()
            {
                isAvailable = false;
                DestroySelf();
            }

            /// <summary>
            /// Creates a fresh GameObject at the stored position with a shadow and an icon sprite.
            /// FragGrenade has no case of its own and falls into the HealthPack/default branch.
            /// </summary>
            public void StartArenaFight()
            {
                gameObject = new GameObject("ArenaPlacedItem");
                gameObject.transform.position = position;

                switch (arenaPlacedItemType)
                {
                    case Type.HealthPack: default:
                        World_Sprite.Create(gameObject.transform, new Vector3(0, -1), Vector3.one * 5, Assets.i.s_ArenaPlacedItemShadow, Color.white).SetSortingOrderOffset(30);
                        World_Sprite.Create(gameObject.transform, new Vector3(0, 1), Vector3.one * 5, Assets.i.s_HealthPack, Color.white).SetSortingOrderOffset(5);
                        break;

                    case Type.Flashbang:
                        World_Sprite.Create(gameObject.transform, new Vector3(0, -1), Vector3.one * 5, Assets.i.s_ArenaPlacedItemShadow, Color.white).SetSortingOrderOffset(30);
                        World_Sprite.Create(gameObject.transform, new Vector3(0, 1), Vector3.one * 5, Assets.i.s_Flashbang, Color.white).SetSortingOrderOffset(5);
                        break;

                }

                isAvailable = true;
            }

            /// <summary>
            /// The null check makes repeated calls harmless, for example GetUsed followed by
            /// EndArenaFight.
            /// </summary>
            public void DestroySelf()
            {
                if (gameObject != null)
                {
                    UnityEngine.Object.Destroy(gameObject);
                    gameObject = null;
                }
            }

            public int SaveId() => saveIdFunc(this);

            /// <summary>
            /// Only the type and position are saved. Availability and the scene object are rebuilt
            /// by StartArenaFight.
            /// </summary>
            [Serializable]
            private struct SaveObject
            {
                public Type arenaPlacedItemType;
                public Vector3 position;
            }

            private SaveObject GetSaveObject()
            {
                SaveObject saveObject = new SaveObject
                {
                    arenaPlacedItemType = arenaPlacedItemType,
                    position = position
                };
                return saveObject;
            }

            public static string Save_Static(ArenaPlacedItem arenaPlacedItem) => arenaPlacedItem.Save();

            public string Save()
            {
                return JsonUtility.ToJson(GetSaveObject());
            }

            public static ArenaPlacedItem Load_Static(string saveJson, Func<ArenaPlacedItem, int> saveIdFunc)
            {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                return new ArenaPlacedItem(saveObject.position, saveObject.arenaPlacedItemType, saveIdFunc);
            }
        }

        /// <summary>
        /// An arena's own record of a park item, with where it currently is.
        /// </summary>
        private class Item : ItemBase
        {
            public enum Location { Armory, Arena }
            public Location location;
            
            /// <summary>
            /// The constructor also assigns parkItem on top of the base constructor.
            /// </summary>
            public Item(Park.Item parkItem, Location location) : base(parkItem)
            {
                this.parkItem = parkItem;
                this.location = location;
            }
        }

        private class Slot : ItemSlot<Item>
        {
            
        }

        private partial class ItemsHandler : Park.Item.IItemsHandler
        {
            /// <summary>
            /// Positions where items appear for a fight. Each id is kept equal to the position's
            /// index in this list.
            /// </summary>
            private List<ItemSpawnPosition> itemSpawnPositionList;
            public ItemSlotContainer<Slot, Item> itemSlotContainer;

            private List<Item> itemList;
            private Arena arena;
            private BuildingWeaponType buildingWeaponType;

            /// <summary>
            /// One pending transport request per slot, so it can be cancelled when the slot is
            /// removed or the arena is destroyed. A value is null between AddSlot and RequestItem.
            /// </summary>
            private Dictionary<Slot, QueuedTask<TransportManager.Task>> requeuestItemQueuedTaskDic;
            private bool isDestroyed;

            public ItemsHandler(Arena arena, BuildingWeaponType buildingWeaponType)
            {
                this.arena = arena;
                this.buildingWeaponType = buildingWeaponType;
                itemList = new List<Item>();
                itemSpawnPositionList = new List<ItemSpawnPosition>();
                requeuestItemQueuedTaskDic = new Dictionary<Slot, QueuedTask<TransportManager.Task>>();

                itemSlotContainer = new ItemSlotContainer<Slot, Item>();
                itemSlotContainer.OnAnySlotItemReceived += ItemSlotContainer_OnAnySlotItemReceived;
            }

            public event EventHandler OnAnySlotItemReceived;

            /// <summary>
            /// Marks the handler destroyed first. From then on CanBeTransported returns true and
            /// TakeItemFromSlot stops re-requesting. Pending requests are then cancelled, and each
            /// held item is freed and queued to go to the nearest warehouse that has an empty slot.
            /// </summary>
            public void DestroySelfAndDropAllItems()
            {
                isDestroyed = true;

                foreach (Slot slot in requeuestItemQueuedTaskDic.Keys)
                {
                    TransportManager.TryCancelQueuedTask(requeuestItemQueuedTaskDic[slot]);
                }

                for (int i = 0; i < itemList.Count; i++)
                {
                    Item item = itemList[i];
                    item.SetAvailable(true);
                    item.ClearBusyCannotBeTransportedTickTimer();

                    // Captured per iteration, so each queued task moves its own item.
                    Park.Item parkItem = item.GetParkItem();
                    TransportManager.EnqueueTask(() => {
                        if (parkItem.CanBeTransported())
                        {
                            Warehouse warehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(parkItem.GetPosition());
                            if (warehouse == null || !warehouse.itemSlotContainer.CanAddItem())
                            {
                                // Returning null means no task is created for this item.
                                return null; // No warehouses
                            }
                            else
                            {
                                return TransportManager.Task.ItemToPosition.CreateTakeAndAdd(parkItem, warehouse.itemSlotContainer.AddItem);
                            }
                        }
                        else
                        {
                            return null; // Cannot be taken
                        }
                    });
                }
            }


            public ItemSpawnPosition LoadSpawnPositionId(int id) => itemSpawnPositionList[id]; 

            /// <summary>
            /// Gives a newly delivered item a busy timer of 200, so it is not picked up for
            /// transport straight after arriving. The event is then forwarded to listeners of this
            /// handler.
            /// </summary>
            private void ItemSlotContainer_OnAnySlotItemReceived(object sender, EventArgs e)
            {
                Slot slot = sender as Slot;
                slot.item.GetParkItem().SetBusyCannotBeTransportedTickTimer(200);

                OnAnySlotItemReceived?.Invoke(sender, e);
            }

            /// <summary>
            /// Queues a task that asks the park for an item of the arena's weapon type when the
            /// task runs. On delivery the item is added to this exact slot. The task replaces any
            /// earlier entry for the slot in the dictionary.
            /// </summary>
            private void RequestItem(Slot slot)
            {
                requeuestItemQueuedTaskDic[slot] = TransportManager.EnqueueTask(() => {
                    Park.Item parkItem = Park.itemsHandler.RequestItem(buildingWeaponType.GetWeaponItemType(), this);
                    if (parkItem != null)
                    {
                        return TransportManager.Task.ItemToPosition.CreateTakeAndAdd(parkItem, (Park.Item p) => {
                            AddItem(p, slot);
                            return slot;
                        });
                    }
                    else
                    {
                        return null; // Not available
                    }
                });
            }

            public bool TryRemoveSlot(Slot slot)
            {
                // A slot is removed only if its pending request could be cancelled, so a delivery
                // cannot arrive for a slot that no longer exists. The indexer throws if the slot
                // was never added.
                if (TransportManager.TryCancelQueuedTask(requeuestItemQueuedTaskDic[slot]))
                {
                    RemoveSlot(slot);
                    return true;
                }
                else return false;
            }

            private void RemoveSlot(Slot slot)
            {
                itemSlotContainer.RemoveSlot(slot);
            }

            public Slot AddSlot(Vector3 position)
            {
                Slot slot = itemSlotContainer.AddSlot(position);
                // The placeholder entry keeps the slot known to the dictionary before the request
                // is made.
                requeuestItemQueuedTaskDic[slot] = null;

                AddSlot(slot);

                return slot;
            }

            private void AddSlot(Slot slot)
            {
                RequestItem(slot);
            }

            /// <summary>
            /// Delivery path for a requested item. The slot was chosen when the request was made,
            /// so it is reserved directly instead of searching for a free one.
            /// </summary>
            public void AddItem(Park.Item parkItem, Slot slot)
            {
                parkItem.SetItemHandler(this);

                Item item = new Item(parkItem, Item.Location.Armory);
                itemList.Add(item);

                // This is used when slot was requested and Item just got in
                if (!slot.TryReserveSlot(item))
                {
                    Debug.LogError("Item was added but slot already busy!");
                }
            }

            /// <summary>
            /// Path for items that arrive without a request. This takes the first slot the
            /// container can reserve and returns null when none is free.
            /// </summary>
            public Slot AddItem(Park.Item parkItem)
            {
                parkItem.SetItemHandler(this);

                Item item = new Item(parkItem, Item.Location.Armory);
                itemList.Add(item);

                // This is used when Item was added to Armory inventory other way
                Slot slot = itemSlotContainer.ReserveSlot(item);
                if (slot == null)
                {
                    Debug.LogError("Item was added but there's no available slot!");
                }
                return slot;
            }

            /// <summary>
            /// True while there are fewer tracked items than slots.
            /// </summary>
            private bool CanAddItem()
            {
                return itemList.Count < itemSlotContainer.GetSlotAmount();
            }


            /// <summary>
            /// Linear search by reference; returns null when the park item is not held here.
            /// </summary>
            private Item GetItem(Park.Item parkItem)
            {
                foreach (Item item in itemList)
                {
                    if (item.GetParkItem() == parkItem)
                    {
                        return item;
                    }
                }
                return null;
            }

            public Slot GetSlotWithItem(Item item) => itemSlotContainer.GetSlotWithItem(item);

            public int GetSlotAmount() => itemSlotContainer.GetSlotAmount();

            /// <summary>
            /// A destroyed handler lets everything leave. Otherwise an item may leave only if the
            /// arena allows armory grabs, the item is still in the Armory, and its durability is
            /// below full, so full-durability items stay. A missing item is only logged before
            /// item.location is read.
            /// </summary>
            public bool CanBeTransported(Park.Item parkItem)
            {
                Item item = GetItem(parkItem);
                if (item == null) Debug.LogError("ParkItem does not exist here!");

                if (isDestroyed) return true;

                return arena.CanGrabArmoryItems() 
                    && item.location == Item.Location.Armory 
                    && parkItem.GetVItem().GetDurabilityPercent() < 1f;
            }

            /// <summary>
            /// Removes the item from both the list and its slot, and checks that the two counts
            /// still agree. It then requests a replacement for the emptied slot unless the handler
            /// is destroyed.
            /// </summary>
            public void TakeItemFromSlot(Park.Item parkItem)
            {
                Item item = GetItem(parkItem);
                if (item == null) Debug.LogError("ParkItem does not exist here!");
                itemList.Remove(item);

                Slot removedFromSlot = itemSlotContainer.TakeItemFromSlot(item);

                if (itemList.Count != itemSlotContainer.GetItemCountInSlotOrReserved())
                {
                    Debug.LogError("itemList and itemSlotContainer contents don't match! " + itemList.Count + "!=" + itemSlotContainer.GetItemCountInSlotOrReserved());
                }

                if (!isDestroyed) RequestItem(removedFromSlot);
            }

            public List<Item> GetItemList() => itemList;

            public int GetItemSpawnPositionCount() => itemSpawnPositionList.Count;

            /// <summary>
            /// Hands every item below the given durability fraction to TransportManager. The item
            /// stays in itemList until it is taken from its slot.
            /// </summary>
            public void SendLowDurabilityItemsAway(float minDurabilityPercent)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    Item item = itemList[i];
                    if (item.GetParkItem().GetVItem().GetDurabilityPercent() < minDurabilityPercent)
                    {
                        TransportManager.HandleLowDurabilityItem(item.GetParkItem());
                    }
                }
            }

            /// <summary>
            /// The new id is the current count, which matches the index the position gets when
            /// appended.
            /// </summary>
            public ItemSpawnPosition AddItemSpawnPosition(Vector3 position, V_Item.Type itemType)
            {
                ItemSpawnPosition itemSpawnPosition = new ItemSpawnPosition { id = itemSpawnPositionList.Count, position = position, itemType = itemType };
                AddItemSpawnPosition(itemSpawnPosition);

                return itemSpawnPosition;
            }

            /// <summary>
            /// Appends as given and does not touch the id, so the caller must supply one equal to
            /// the list count.
            /// </summary>
            public void AddItemSpawnPosition(ItemSpawnPosition itemSpawnPosition)
            {
                itemSpawnPositionList.Add(itemSpawnPosition);
            }

            /// <summary>
            /// Renumbers every remaining position after a removal, so ids stay equal to list
            /// indexes for LoadSpawnPositionId.
            /// </summary>
            public void RemoveItemSpawnPosition(ItemSpawnPosition itemSpawnPosition)
            {
                itemSpawnPositionList.Remove(itemSpawnPosition);

                for (int i = 0; i < itemSpawnPositionList.Count; i++)
                {
                    itemSpawnPositionList[i].SetId(i);
                }
            }

            /// <summary>
            /// Returns the first held item of the position's type, or simply the first item when
            /// the position accepts any type (None). It does not skip items already given to
            /// another position, or items with zero durability.
            /// </summary>
            public Item GetItemForPosition(ItemSpawnPosition itemSpawnPosition)
            {
                foreach (Item item in itemList)
                {
                    if (itemSpawnPosition.itemType == V_Item.Type.None || item.GetItemType() == itemSpawnPosition.itemType)
                    {
                        return item;
                    }
                }
                return null;
            }

            /// <summary>
            /// A fight can start only with at least one item that has durability left per spawn
            /// position. For example, 3 positions and items at 1, 0.4 and 0 give a count of 2,
            /// which is less than 3, so the result is false.
            /// </summary>
            public bool HasAllItemsNecessaryToStart()
            {
                int itemListWitDurability = 0;

                foreach (Item item in itemList)
                {
                    if (item.GetParkItem().GetVItem().GetDurabilityPercent() > 0f) itemListWitDurability++;
                }

                return itemListWitDurability >= itemSpawnPositionList.Count;
            }
        }
    }
}
