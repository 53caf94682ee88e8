/*
 * Tracks decoration levels on a grid of park cells and combines several park statistics into one
 * rating on a 0 to 100 scale, plus a worker availability count and worker save data.
 * DecorationsQuadrantSystem spreads each decoration's value over nearby cells in a diamond that
 * fades with distance, capping each cell at 100. ParkRating recomputes its weighted total whenever
 * a new month starts and on every 50-tick time event, reading guest count, completed buildings,
 * arena variety and item tiers from the static Park handlers. Its two guest happiness sub-ratings
 * drift by fixed steps toward reported values and are the only rating state written to JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon  {



    /**
     * Class for handling Park
     * */
    public static partial class Park {

        /// <summary>
        /// One JSON-serializable string per subsystem save, plus a transporter minimum and the park
        /// name; Unity's JsonUtility needs the attribute to serialize it.
        /// </summary>
        [System.Serializable]
        private struct SaveObject {
            public string buildingsHandlerSave;
            public string parkPlacedObjectHandlerSave;
            public string workersSave;
            public string guestsSave;
            public string workerManagerSave;
            public string transportManagerSave;
            public string itemsHandlerSave;
            public string parkDataLogSave;
            public int minTransporterCount;
            public string parkRatingSave;
            public string parkName;
            public string achievementsSave;
        }

        public partial class WorkerManager { 
            
            /// <summary>
            /// Counts workers whose IsAvailable returns true; an empty list gives 0.
            /// </summary>
            public int GetWorkerAvailableAmount() { 
                int availableness = 0;
                foreach (Worker worker in workerList) {
                    if (worker.IsAvailable()) {
                        availableness++;
                    }
                }
                return availableness;
            }

            /// <summary>
            /// Inside WorkerManager, SaveObject resolves to the nested struct declared below, not
            /// the Park-level one, so only the worker list is stored.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    workersSave = MyUtils.Save_List_Json(workerList, delegate (Worker worker) { return ""+worker.SaveId(); }),
                };
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // Replaces the whole list; int.Parse throws a FormatException if an entry is not
                // an integer string.
                workerList = MyUtils.Load_List_Json(saveObject.workersSave, delegate (string save) { return Worker.LoadId(int.Parse(save)); });
            }

            [Serializable]
            private struct SaveObject {
                public string workersSave;
            }
        }
        
        /// <summary>
        /// Grid of cells, each owning one DecorationObject that accumulates decoration values from
        /// every nearby decoration.
        /// </summary>
        public class DecorationsQuadrantSystem : QuadrantSystem<DecorationsQuadrantSystem.DecorationsSingle, DecorationsQuadrantSystem.DecorationObject> {
            
            public class DecorationsSingle : QuadrantSystemSingle<DecorationObject> {
                public DecorationsSingle() : base() { }

                public override void Start() {
                    // Each cell gets its own DecorationObject, so values added to one cell never
                    // leak into another.
                    obj = new DecorationObject();
                }

                public Color? GetColor() {
                    // A cell at zero or below yields null so it can be left uncoloured; positive
                    // values map 0..1 onto a red-to-green colour.
                    if (obj.GetDecorationValueNormalized() > 0f) {
                        return UtilsClass.GetRedGreenColor(obj.GetDecorationValueNormalized());
                    } else {
                        return null;
                    }
                }
            }

            public class DecorationObject {
                /// <summary>
                /// Upper cap for a cell; adding past it clamps, so overlapping decorations saturate
                /// at 100.
                /// </summary>
                const int MAX_VALUE = 100;
                public int decorationValue;

                public DecorationObject() {
                }

                public void ResetValue() {
                    decorationValue = 0;
                }

                public void AddDecorationValue(int addDecorationValue) {
                    // Only the upper bound is enforced; there is no lower clamp here.
                    decorationValue += addDecorationValue;
                    if (decorationValue > MAX_VALUE) {
                        decorationValue = MAX_VALUE;
                    }
                }

                public float GetDecorationValueNormalized() {
                    // Multiplying by 1f forces float division, e.g. 35 gives 0.35 instead of
                    // integer 0.
                    return decorationValue * 1f / MAX_VALUE;
                }
            }

            public DecorationsQuadrantSystem(float quadrantSize, Vector3 minXY, Vector3 maxXY) : base(quadrantSize, minXY, maxXY) {
            }
            
            /// <summary>
            /// totalRange must be larger than fullValueRange, since their difference divides the
            /// value to get the falloff step.
            /// </summary>
            public void AddDecorationValue(MyUtils.PosXY_Int posXY, int decorationValue, int fullValueRange, int totalRange) {
                // Per-step falloff, e.g. decorationValue 20, fullValueRange 2, totalRange 6 gives
                // round(20 / 4) = 5.
                int baseDecorationValue = Mathf.RoundToInt(decorationValue * 1f / (totalRange - fullValueRange));

                // Walks one quadrant where tx + ty stays below totalRange, a Manhattan diamond;
                // with the example above distances 0 to 2 get 20, 3 gets 15, 4 gets 10 and 5 gets
                // 5.
                for (int tx = 0; tx < totalRange; tx++) {
                    for (int ty = 0; ty < totalRange - tx; ty++) {
                        int distance = tx + ty;
                        int addDecorationValue = decorationValue;
                        if (distance > fullValueRange) {
                            addDecorationValue -= baseDecorationValue * (distance - fullValueRange);
                        }
                        if (addDecorationValue <= 0) {
                            // Later ty values in this row are only farther away, so once the value
                            // reaches zero the rest of the row adds nothing.
                            break;
                        }
                        GetSingle(posXY.x + tx, posXY.y + ty).GetObject().AddDecorationValue(addDecorationValue);
                        // Mirrors to negative x; skipped at tx 0 so the centre column is not
                        // counted twice.
                        if (tx > 0) { 
                            GetSingle(posXY.x - tx, posXY.y + ty).GetObject().AddDecorationValue(addDecorationValue);
                        }
                        // Mirrors to negative y, and to both negatives below; the tx and ty guards
                        // keep cells on the axes from getting double value.
                        if (ty > 0) {
                            GetSingle(posXY.x + tx, posXY.y - ty).GetObject().AddDecorationValue(addDecorationValue);
                            if (tx > 0) {
                                GetSingle(posXY.x - tx, posXY.y - ty).GetObject().AddDecorationValue(addDecorationValue);
                            }
                        }
                    }
                }
            }
            
            public void ResetDecorationValue() {
                // Zeroes every cell so values can be rebuilt from scratch instead of stacking on
                // old totals.
                foreach (DecorationsSingle decorationsSingle in GetSingleList()) {
                    decorationsSingle.GetObject().ResetValue();
                }
            }

            /// <summary>
            /// Averages raw cell values (0..100) over the half-open rectangle from lowerLeft up to
            /// but not including upperRight; an empty rectangle leaves amount at 0 and the float
            /// division returns NaN.
            /// </summary>
            public float GetRating(MyUtils.PosXY_Int lowerLeftXY, MyUtils.PosXY_Int upperRightXY) {
                float rating = 0f;
                int amount = 0;
                for (int tx = lowerLeftXY.x; tx < upperRightXY.x; tx++) { 
                    for (int ty = lowerLeftXY.y; ty < upperRightXY.y; ty++) {
                        rating += GetSingle(tx,ty).GetObject().decorationValue;
                        amount++;
                    }
                }
                return rating / amount;
            }

            public float GetDecorationValueNormalized(int x, int y) {
                return GetSingle(x, y).GetObject().GetDecorationValueNormalized();
            }
        }

        /// <summary>
        /// The weighted total and each sub-score use a 0 to RATING_MAX scale, and the normalized
        /// getters divide by it.
        /// </summary>
        public class ParkRating {
            const int RATING_MAX = 100;

            private float rating;
            /// <summary>
            /// This and the next field are the only persisted rating values; they move in small
            /// steps through the Add methods.
            /// </summary>
            private float guestExitHappinessRating;
            private float guestInsideHappinessRating;
            private float guestHappinessRating;
            private float guestAmountRating;
            private float beautyRating;
            private float parkValueRating;
            private float arenaTypeAmountRating;
            private float itemRating;

            /// <summary>
            /// Wraps subscribe and unsubscribe of OnRatingChanged as delegates so callers can pass
            /// them around as one handler object.
            /// </summary>
            public MyUtils.EventHandlerClass.SubUnsubHandler OnRatingChanged_SubUnsub;
            public event EventHandler OnRatingChanged;

            /// <summary>
            /// Calls CalculateRating right away, so Park.buildingsHandler and Park.itemsHandler
            /// must already be set when a ParkRating is constructed.
            /// </summary>
            public ParkRating() {
                OnRatingChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    delegate (EventHandler h) { OnRatingChanged += h; },
                    delegate (EventHandler h) { OnRatingChanged -= h; }
                );

                // Setup initial values
                guestExitHappinessRating = 0f;
                guestInsideHappinessRating = 0f;

                // The total is recomputed on each new month and each 50-tick event, not when guest
                // happiness changes.
                Clock.OnNewMonth += Clock_OnNewMonth;

                TimeTickSystem.OnTimeTick_50 += TimeTickSystem_OnTimeTick_50;

                CalculateGuestHappinessRating();
                CalculateRating();
            }

            private void TimeTickSystem_OnTimeTick_50(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
                CalculateRating();
            }

            private void Clock_OnNewMonth(object sender, EventArgs e) {
                CalculateRating();
            }

            public void FirstUpdate_Late() {
                // To make sure everything is ok after initial loading
                CalculateRating();
            }

            /// <summary>
            /// The five weights add up to 1.0, so sub-scores all at 100 give 100; parkValueRating
            /// is not clamped, so 75 completed buildings give 150 there and can push the total past
            /// 100.
            /// </summary>
            void CalculateRating() {
                // Guest Amount Rating is linear
                int guestAmount = Guest.GetGuestAmount();
                // Linear up to 400 guests, e.g. 200 guests gives 50, and anything above 400 stays
                // at 100.
                guestAmountRating = Mathf.Clamp01(guestAmount / 400f) * RATING_MAX;

                // The beauty score feeds DebugGetRatingsText and the out-parameter
                // GetRatingNormalized overload.
                CalculateParkBeautyRating();

                int parkValue = Park.buildingsHandler.GetBuildingCompleteList().Count;
                parkValueRating = parkValue / 50f * RATING_MAX;

                CalculateArenaTypeRating();
                CalculateItemRating();

                rating = 0f;
                rating += 0.24f * guestHappinessRating;
                rating += 0.18f * guestAmountRating;
                rating += 0.14f * parkValueRating;
                rating += 0.26f * arenaTypeAmountRating;
                rating += 0.18f * itemRating;

                // Fires on every recompute, even when the total has not changed.
                OnRatingChanged?.Invoke(this, EventArgs.Empty);
            }

            void CalculateParkBeautyRating() {
                // Calculate Beauty Rating
                float newBeautyRating = 0f;

                // Calculate minimum decorationQuadrantSystem size
                if (Park.decorationsQuadrantSystem != null) {
                    // The bounding box starts from a fixed minimum rectangle and only grows to
                    // cover each completed building's quadrant extent.
                    MyUtils.PosXY_Int lowerXY = new MyUtils.PosXY_Int(80, 40);
                    MyUtils.PosXY_Int upperXY = new MyUtils.PosXY_Int(120, 70);
                    List<BaseBuildingComplete> buildingCompleteList = Park.buildingsHandler.GetBuildingCompleteList();
                    foreach (BaseBuildingComplete buildingComplete in buildingCompleteList) {
                        MyUtils.PosXY_Int buildingLowerXY = buildingComplete.GetLowerLeftQuadrantPosition();
                        MyUtils.PosXY_Int buildingUpperXY = buildingComplete.GetUpperRightQuadrantPosition();
                        if (buildingLowerXY.x < lowerXY.x) { lowerXY.x = buildingLowerXY.x; }
                        if (buildingLowerXY.y < lowerXY.y) { lowerXY.y = buildingLowerXY.y; }
                        if (buildingUpperXY.x > upperXY.x) { upperXY.x = buildingUpperXY.x; }
                        if (buildingUpperXY.y > upperXY.y) { upperXY.y = buildingUpperXY.y; }
                    }

                    // Averaged over the grown box, so empty cells inside it lower the beauty
                    // score; with no decoration grid the score stays 0.
                    newBeautyRating = Park.decorationsQuadrantSystem.GetRating(lowerXY, upperXY);
                }

                beautyRating = newBeautyRating;
            }

            /// <summary>
            /// Each of the nine game mode and size pairs counts once however many arenas of it
            /// exist, e.g. three pairs present gives 3 / 9 * 100 = 33.3.
            /// </summary>
            void CalculateArenaTypeRating() {
                int arenaTypesHasAmount = 0;

                // Count unique arena types
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.Duel, Arena.ArenaSize.Small) ? 1 : 0;
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.Duel, Arena.ArenaSize.Medium) ? 1 : 0;

                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.TeamDeathmatch, Arena.ArenaSize.Medium) ? 1 : 0;
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.TeamDeathmatch, Arena.ArenaSize.Large) ? 1 : 0;

                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.CaptureTheFlag, Arena.ArenaSize.Small) ? 1 : 0;
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.CaptureTheFlag, Arena.ArenaSize.Medium) ? 1 : 0;
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.CaptureTheFlag, Arena.ArenaSize.Large) ? 1 : 0;

                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.BattleRoyale, Arena.ArenaSize.Medium) ? 1 : 0;
                arenaTypesHasAmount += Arena.BuildingComplete.HasArenaOfTypeAndSize(Arena.GameMode.Type.BattleRoyale, Arena.ArenaSize.Large) ? 1 : 0;

                // Must match the number of checks above, or the score will not reach exactly 100
                // when every pair is present.
                int arenaTypesAmount = 9;
                arenaTypeAmountRating = arenaTypesHasAmount * 1f / arenaTypesAmount * RATING_MAX;
            }

            void CalculateItemRating() {
                int tier1Amount = Park.itemsHandler.GetItemTierCount(1);
                int tier2Amount = Park.itemsHandler.GetItemTierCount(2);
                int tier3Amount = Park.itemsHandler.GetItemTierCount(3);

                int tier1Required = 30;
                int tier2Required = 40;
                int tier3Required = 50;

                // The 28, 34 and 38 caps add up to 100; e.g. 15 tier-1, 40 tier-2 and 0 tier-3
                // items give 14 + 34 + 0 = 48.
                itemRating = 
                    (Mathf.Clamp01(tier1Amount / (float)tier1Required) * 28f) +
                    (Mathf.Clamp01(tier2Amount / (float)tier2Required) * 34f) +
                    (Mathf.Clamp01(tier3Amount / (float)tier3Required) * 38f);
            }


            /// <summary>
            /// The weights 0.65 and 0.35 add up to 1, so the result stays between the two inputs.
            /// </summary>
            void CalculateGuestHappinessRating() {
                guestHappinessRating = 0f;
                guestHappinessRating += 0.65f * guestExitHappinessRating;
                guestHappinessRating += 0.35f * guestInsideHappinessRating;
            }

            public string DebugGetRatingsText() {
                return
                    "rating: "                 + rating + "\n" +
                    "guestExitHappinessRating: "  + guestExitHappinessRating + "\n" +
                    "guestInsideHappinessRating: " + guestInsideHappinessRating + "\n" +
                    "guestHappinessRating: "      + guestHappinessRating + "\n" +
                    "guestAmountRating: "      + guestAmountRating + "\n" +
                    "beautyRating: "               + beautyRating + "\n" +
                    "parkValueRating: "            + parkValueRating + "\n" +
                    "arenaTypeAmountRating: "    + arenaTypeAmountRating + "\n" +
                    "itemRating: "               + itemRating + "\n";
            }

            /// <summary>
            /// Moves the exit rating a fixed 0.33 toward the reported value instead of averaging,
            /// e.g. rating 50 with exit 80 becomes 50.33; the overall total picks this up only at
            /// the next tick or month.
            /// </summary>
            public void AddGuestExitHappiness(int exitHappiness) { 
                float ratingChange = 0.33f;
                if (exitHappiness >= guestExitHappinessRating) {
                    guestExitHappinessRating += ratingChange;
                } else {
                    guestExitHappinessRating -= ratingChange;
                }
                
                CalculateGuestHappinessRating();
            }

            /// <summary>
            /// Same stepping as exit happiness but with a smaller 0.2 step, so the inside rating
            /// changes more slowly per report.
            /// </summary>
            public void AddGuestAvgHappiness(float newAvgHappiness) { 
                float ratingChange = 0.2f;
                if (newAvgHappiness >= guestInsideHappinessRating) {
                    guestInsideHappinessRating += ratingChange;
                } else {
                    guestInsideHappinessRating -= ratingChange;
                }

                CalculateGuestHappinessRating();
            }

            public float GetRatingNormalized() {
                // e.g. a total of 72 gives 0.72.
                return rating * 1f / RATING_MAX;
            }

            public void GetRatingNormalized(
                out float rating, 
                out float guestHappinessRating, 
                out float guestAmountRating, 
                out float beautyRating, 
                out float parkValueRating, 
                out float arenaTypeAmountRating, 
                out float itemRating
            ) {
                // The out parameters share the field names, so this. is needed to read the fields.
                rating = this.rating * 1f / RATING_MAX;
                guestHappinessRating = this.guestHappinessRating * 1f / RATING_MAX;
                guestAmountRating = this.guestAmountRating * 1f / RATING_MAX;
                beautyRating = this.beautyRating * 1f / RATING_MAX;
                parkValueRating = this.parkValueRating * 1f / RATING_MAX;
                arenaTypeAmountRating = this.arenaTypeAmountRating * 1f / RATING_MAX;
                itemRating = this.itemRating * 1f / RATING_MAX;
            }

            public int GetRating() {
                // Rounds to the nearest int, with ties going to the even number in Unity's Mathf.
                return Mathf.RoundToInt(rating);
            }


            private SaveObject GetSaveObject() {
                return new SaveObject {
                    guestExitHappinessRating = guestExitHappinessRating,
                    guestInsideHappinessRating = guestInsideHappinessRating
                };
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            public void Load(string saveJson) {
                // A null or empty save becomes an empty object, which leaves both happiness values
                // at 0.
                if (string.IsNullOrEmpty(saveJson)) {
                    saveJson = "{}";
                }
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                guestExitHappinessRating = saveObject.guestExitHappinessRating;
                guestInsideHappinessRating = saveObject.guestInsideHappinessRating;

                // Recomputes right after loading so the total and the OnRatingChanged listeners
                // reflect the restored values without waiting for a tick.
                CalculateGuestHappinessRating();
                CalculateRating();
            }

            [Serializable]
            private struct SaveObject {
                public float guestExitHappinessRating;
                public float guestInsideHappinessRating;
            }
        }
        
    }
}
