/*
 * Tracks an enemy reinforcement level that rises over game time and ends the run when it reaches a
 * per-map threshold. On maps other than Level_1, each time tick adds progress to a
 * GenericActivity, scaled up as more ninjas are recruited. When the activity fills, the level
 * rises by one. Reaching the threshold pauses time and shows the win screen in Arcade or the
 * game-over screen otherwise. Sending a ninja lowers the level by that ninja's level number. Only
 * the level itself is saved; the threshold and tick hookup come from SetupMapLevel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
    public static class Reinforcements {
        public static event EventHandler OnLevelChanged;

        private static int level;

        private static int thresholdGameOver;

        private class TypeInfo {
            public int activityMax;
            public int thresholdGameOver;
            /// <summary>
            /// Level_1 has an entry, but SetupMapLevel never reads it, because the Level_1 case
            /// only breaks.
            /// </summary>
            public static readonly Dictionary<MapLevel.Type, TypeInfo> typeInfoDic = new Dictionary<MapLevel.Type, TypeInfo> {
                {MapLevel.Type.Level_1, new TypeInfo(1, 9999) },
                {MapLevel.Type.Level_2, new TypeInfo(25, 300) },
                {MapLevel.Type.Level_3, new TypeInfo(60, 300) },
                {MapLevel.Type.Arcade, new TypeInfo(30, 300) },
            };
            public TypeInfo(int levelPerMonth, int thresholdGameOver) {
                // The activity length is 900 divided by the rate, rounded. Level_2 gives 900/25 =
                // 36, Level_3 gives 900/60 = 15, and Arcade gives 900/30 = 30; a higher rate means
                // a shorter activity and faster level gains.
                activityMax = Mathf.RoundToInt(15 * 60 / (float)levelPerMonth);

                this.thresholdGameOver = thresholdGameOver;
            }
        }
    

        private static GenericActivity increaseLevelActivity;

        public static void CleanUp() {
            OnLevelChanged = null;
        }

        public static void Init() {
            level = 0;
            // With the threshold at 1 after Init, the level stays small until SetupMapLevel
            // installs the map's value.
            thresholdGameOver = 1;

            // This first activity is replaced by SetupMapLevel on Level_2, Level_3 and Arcade. On
            // other maps it is never fed, because no tick handler is attached.
            increaseLevelActivity = new GenericActivity(5, IncreaseLevelTick);
        }

        public static void SetupMapLevel(MapLevel.Type mapLevel) {
            switch (mapLevel) {
                // Unknown map types fall into the Level_1 case: no tick subscription, so the level
                // never grows on its own.
                default:
                case MapLevel.Type.Level_1:
                    break;
                case MapLevel.Type.Level_2:
                case MapLevel.Type.Level_3:
                    increaseLevelActivity = new GenericActivity(TypeInfo.typeInfoDic[mapLevel].activityMax, IncreaseLevelTick);
                    thresholdGameOver = TypeInfo.typeInfoDic[mapLevel].thresholdGameOver;

                    TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;
                    break;
                case MapLevel.Type.Arcade:
                    increaseLevelActivity = new GenericActivity(TypeInfo.typeInfoDic[mapLevel].activityMax, IncreaseLevelTick);
                    thresholdGameOver = TypeInfo.typeInfoDic[mapLevel].thresholdGameOver;

                    TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;

                    // Arcade speeds up each month. The month index is total ticks divided by
                    // TICKS_PER_MONTH, and the rate is 30 + 5 × month. For example, month 3 gives
                    // 45 and an activity length of round(900/45) = 20.
                    OnNewMonth += (object sender, EventArgs e) => {
                        int currentMonth = TimeTickSystem.GetTime() / TICKS_PER_MONTH;
                        Debug.Log("Arcade Month Number: " + currentMonth);
                        int levelPerMonth = 30 + (currentMonth * 5);
                        increaseLevelActivity.SetProgressTickMax(Mathf.RoundToInt(15 * 60 / (float)levelPerMonth));
                    };
                    break;
            }

            
        }

        /// <summary>
        /// SetupMapLevel must run before Load so the activity and threshold exist; Load only
        /// restores the level number.
        /// </summary>
        public static void FirstUpdate_Load(string save) {
            SetupMapLevel(MapLevel.mapLevel);
            Load(save);
        }

        private static void TimeTickSystem_OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
            // Progress per tick depends on the recruited-ninja multiplier rather than a fixed
            // step.
            increaseLevelActivity.AddProgress(GetProgressDifficultyMultiplier());
        }

        /// <summary>
        /// Higher multiplier returned if player has recruited more ninjas.
        /// </summary>
        private static float GetProgressDifficultyMultiplier() {
            // 0.5 plus 1.5 times the normalized count: 0 gives 0.5, and 1 gives 2.0.
            return 0.5f + GetMaxNinjaAmountRecruitedNormalized() * 1.5f;
        }

        private static void IncreaseLevelTick() {
            IncreaseLevel(GetLevelIncreaseAmount());
        }

        private static void IncreaseLevel(int amount) {
            level += amount;
            // Clamped so the level never goes past the threshold. Listeners are notified before
            // the end screen opens.
            if (level >= GetLevelThresholdGameOver()) {
                level = GetLevelThresholdGameOver();
            }

            OnLevelChanged?.Invoke(null, EventArgs.Empty);

            if (level >= GetLevelThresholdGameOver()) {
                // Time is locked in the paused state so the game stops advancing behind the end
                // window.
                LockTimeState(TimeState.Paused);

                if (MapLevel.IsArcade()) {
                    // Arcade mode: -> You win!
                    V_Window_NinjaTycoon_GameWinArcade.Show();
                } else {
                    // Story & Freeplay mode: -> GameOver screen
                    V_Window_NinjaTycoon_GameOver.Show();
                }
            }
        }

        private static void DecreaseLevel(int amount) {
            level -= amount;
            // Clamped at zero, so sending a strong ninja never makes the level negative.
            if (level < 0) {
                level = 0;
            }

            OnLevelChanged?.Invoke(null, EventArgs.Empty);
        }

        private static int GetLevelIncreaseAmount() {
            return 1;
        }

        private static int GetLevelThresholdGameOver() {
            return thresholdGameOver;
        }

        public static void SendNinja(Ninja ninja) {
            // The amount subtracted is the ninja's GetLevelNumber100 value.
            DecreaseLevel(ninja.GetLevelNumber100());
        }

        public static int GetLevel() {
            return level;
        }

        public static float GetLevelNormalized() {
            // Fraction of the threshold reached. For example, level 150 with a threshold of 300
            // gives 0.5.
            return (float)level / GetLevelThresholdGameOver();
        }

        public static string GetLevelString() {
            // Multiplying the fraction back by the threshold and rounding yields the level as a
            // whole-number string.
            return Mathf.RoundToInt(GetLevelNormalized() * GetLevelThresholdGameOver()).ToString();
        }


        /// <summary>
        /// Only the level is stored; progress toward the next increase is not saved, so it starts
        /// over after a load.
        /// </summary>
        public static string Save() {
            string[] arr = new string[] {
                ""+ level,
            };
            return MyUtils.SaveStringWithEndpoints(arr, "REINFORCEMENTS");
        }

        public static void Load(string save) {
            string[] values = MyUtils.LoadStringWithEndpoints(save, "REINFORCEMENTS");
            level = int.Parse(values[0]);
        }

    }
}
