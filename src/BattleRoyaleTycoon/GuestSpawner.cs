/*
 * Keeps a tick countdown that periodically tries to spawn a Guest and, once a month, moves a guest
 * cap toward a target set by the park rating. Init sets the defaults and subscribes to the tick
 * and month events. Init_Load does the same and then overwrites the state from JSON. Each spawned
 * Guest gets preferences drawn from lists that grow as the park rating crosses fixed thresholds.
 * All state lives in four static ints, which are the same four values Save and Load round-trip.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /*
     * Spawns Guests based on Park and Guest settings
     * */
    public static class GuestSpawner {

        /// <summary>
        /// Snapshot of the four static fields; the Serializable attribute and public fields are
        /// what JsonUtility needs to write and read it.
        /// </summary>
        [System.Serializable]
        private struct SaveObject {
            /// <summary>
            /// Counts down by one per tick; a spawn attempt happens when it reaches zero or below.
            /// </summary>
            public int ticksToNextGuestSpawn;
            /// <summary>
            /// Upper bound compared against Guest.GetGuestAmount() before each spawn; adjusted
            /// monthly rather than set from the rating directly.
            /// </summary>
            public int maxGuestSpawnCount;
            /// <summary>
            /// Lower bound (inclusive) of the random cooldown drawn after each spawn attempt.
            /// </summary>
            public int spawnGuestTickCooldownMin;
            /// <summary>
            /// Upper bound of the cooldown; exclusive, because the int overload of Random.Range
            /// never returns max.
            /// </summary>
            public int spawnGuestTickCooldownMax;
        }

        private static int ticksToNextGuestSpawn;
        private static int maxGuestSpawnCount;
        private static int spawnGuestTickCooldownMin;
        private static int spawnGuestTickCooldownMax;



        // Cleans Up
        public static void CleanUp() {
        }

        // Initilize GuestSpawner
        public static void Init() {
            CleanUp();
            // Subscriptions are added on every call, so each call to Init adds another handler to
            // both events.
            TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;
            Clock.OnNewMonth += Clock_OnNewMonth;

            maxGuestSpawnCount = 20;
            spawnGuestTickCooldownMin = 20;
            spawnGuestTickCooldownMax = 70;
            // The first attempt comes after the minimum cooldown (20 ticks) rather than a random
            // one.
            ticksToNextGuestSpawn = spawnGuestTickCooldownMin;
        }

        // Initilize GuestSpawner from Load
        public static void Init_Load(string save) {
            CleanUp();
            // Init restores the defaults and subscribes to the events, then Load replaces all four
            // values with the saved ones.
            Init();
            Load(save);
        }



        private static SaveObject GetSaveObject() {
            return new SaveObject {
                ticksToNextGuestSpawn = ticksToNextGuestSpawn,
                maxGuestSpawnCount = maxGuestSpawnCount,
                spawnGuestTickCooldownMin = spawnGuestTickCooldownMin,
                spawnGuestTickCooldownMax = spawnGuestTickCooldownMax
            };
        }

        public static string Save() {
            // Produces the JSON string that Load and Init_Load accept.
            return JsonUtility.ToJson(GetSaveObject());
        }

        public static void Load(string saveJson) {
            // Every field is copied from the parsed object, so the result fully replaces the
            // current spawner state.
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            ticksToNextGuestSpawn = saveObject.ticksToNextGuestSpawn;
            maxGuestSpawnCount = saveObject.maxGuestSpawnCount;
            spawnGuestTickCooldownMin = saveObject.spawnGuestTickCooldownMin;
            spawnGuestTickCooldownMax = saveObject.spawnGuestTickCooldownMax;
        }



        // Calculate Spawning Settings
        private static void Clock_OnNewMonth(object sender, System.EventArgs e) {
            float parkRating = Park.parkRating.GetRatingNormalized();

            // The target is the normalized rating times 500. For example, a rating of 0.5 gives a
            // target of 250; a current cap of 20 is below it, so the cap becomes 30. At or above
            // the target the cap drops by 2, so it drifts toward the target over many months.
            int newMaxGuestSpawnCount = Mathf.RoundToInt(parkRating * 500f);
            if (maxGuestSpawnCount < newMaxGuestSpawnCount) {
                maxGuestSpawnCount += 10;
            } else {
                maxGuestSpawnCount -= 2;
            }
        }



        // Spawn Tick
        private static void TimeTickSystem_OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
            ticksToNextGuestSpawn--;
            // Uses <= so the countdown still triggers if it is already at zero or negative, for
            // example from loaded data.
            if (ticksToNextGuestSpawn <= 0) {
                // With the defaults this gives 20 to 69 ticks.
                ticksToNextGuestSpawn =
                    UnityEngine.Random.Range(spawnGuestTickCooldownMin, spawnGuestTickCooldownMax);
                
                // The cooldown has already been reset, so a blocked attempt still waits a full new
                // cooldown before the next check.
                if (Park.CanSpawnGuest() && Guest.GetGuestAmount() < maxGuestSpawnCount) {
                    // Spawn a Guest
                    SpawnGuest();
                }
            }
        }


        private static void SpawnGuest() {
            Vector3 spawnPosition = Park.GetGuestSpawnPosition();

            // The guest is created first, and its preferences are assigned to it at the end of
            // this method.
            Guest guest = Guest.Create(spawnPosition, Park.pathfinding);

            // Each preference below follows the same pattern: a base list, entries added when the
            // rating reaches a threshold, then one random pick from the list.
            Guest.Preferences guestPreferences = new Guest.Preferences();

            // ArenaSize, size of arenas this guest prefers
            List<Arena.ArenaSize> arenaSizePreferenceList = new List<Arena.ArenaSize> {
                Arena.ArenaSize.Any, Arena.ArenaSize.Any,
            };
            // The thresholds add cumulatively. For example, a rating of 0.5 gives Any, Any, Small,
            // Medium.
            if (Park.parkRating.GetRatingNormalized() >= .25f) { arenaSizePreferenceList.Add(Arena.ArenaSize.Small); }
            if (Park.parkRating.GetRatingNormalized() >= .4f) { arenaSizePreferenceList.Add(Arena.ArenaSize.Medium); }
            if (Park.parkRating.GetRatingNormalized() >= .7f) { arenaSizePreferenceList.Add(Arena.ArenaSize.Large); }
            Arena.ArenaSize arenaSizePreference =
                MyUtils.GetRandomItemFromArray(arenaSizePreferenceList.ToArray());


            // ArenaLayout, layout of arenas this guest prefers
            List<Arena.ArenaLayout> arenaLayoutPreferenceList = new List<Arena.ArenaLayout> {
                Arena.ArenaLayout.Any, Arena.ArenaLayout.Any,
            };
            // At a rating of 0.3 the list is Any, Any, Balanced; Closed needs 0.5.
            if (Park.parkRating.GetRatingNormalized() >= .2f) { arenaLayoutPreferenceList.Add(Arena.ArenaLayout.Balanced); }
            if (Park.parkRating.GetRatingNormalized() >= .35f) { arenaLayoutPreferenceList.Add(Arena.ArenaLayout.Open); }
            if (Park.parkRating.GetRatingNormalized() >= .5f) { arenaLayoutPreferenceList.Add(Arena.ArenaLayout.Closed); }
            Arena.ArenaLayout arenaLayoutPreference =
                MyUtils.GetRandomItemFromArray(arenaLayoutPreferenceList.ToArray());


            // ItemTypePreference, prefered weapon type
            List<V_Item.Type> itemTypePreferenceList = new List<V_Item.Type> {
                V_Item.Type.Pistol,
            };
            // Pistol is always present; a rating of at least 0.4 gives Pistol, Shotgun, Rifle.
            if (Park.parkRating.GetRatingNormalized() >= .25f) { itemTypePreferenceList.Add(V_Item.Type.Shotgun); }
            if (Park.parkRating.GetRatingNormalized() >= .4f) { itemTypePreferenceList.Add(V_Item.Type.Rifle); }
            V_Item.Type itemTypePreference =
                MyUtils.GetRandomItemFromArray(itemTypePreferenceList.ToArray());


            // GameModeType, prefered arena game mode type
            List<Arena.GameMode.Type> gameModeTypePreferenceList = new List<Arena.GameMode.Type> {
                Arena.GameMode.Type.Duel,
            };
            // Duel is always present; BattleRoyale is added only at 0.65 or above.
            if (Park.parkRating.GetRatingNormalized() >= .3f) { gameModeTypePreferenceList.Add(Arena.GameMode.Type.CaptureTheFlag); }
            if (Park.parkRating.GetRatingNormalized() >= .45f) { gameModeTypePreferenceList.Add(Arena.GameMode.Type.TeamDeathmatch); }
            if (Park.parkRating.GetRatingNormalized() >= .65f) { gameModeTypePreferenceList.Add(Arena.GameMode.Type.BattleRoyale); }
            Arena.GameMode.Type gameModeTypePreference =
                MyUtils.GetRandomItemFromArray(gameModeTypePreferenceList.ToArray());


            // Excitement building list; TargetPractice is always present.
            List<Park.BuildingsHandler.BuildingType> buildingTypePreferenceList = new List<Park.BuildingsHandler.BuildingType> {
                Park.BuildingsHandler.BuildingType.TargetPractice,
            };
            if (Park.parkRating.GetRatingNormalized() >= .15f) { buildingTypePreferenceList.Add(Park.BuildingsHandler.BuildingType.DuelShowdown); }
            if (Park.parkRating.GetRatingNormalized() >= .25f) { buildingTypePreferenceList.Add(Park.BuildingsHandler.BuildingType.AgilityTarget); }
            if (Park.parkRating.GetRatingNormalized() >= .4f) { buildingTypePreferenceList.Add(Park.BuildingsHandler.BuildingType.ShootingRange); }
            // At 0.5 or above, AgilityTarget is added a second time, so it appears twice in the
            // list.
            if (Park.parkRating.GetRatingNormalized() >= .5f) { buildingTypePreferenceList.Add(Park.BuildingsHandler.BuildingType.AgilityTarget); }
            Park.BuildingsHandler.BuildingType excitementBuildingTypePreference =
                MyUtils.GetRandomItemFromArray(buildingTypePreferenceList.ToArray());


            guestPreferences.arenaSize = arenaSizePreference;
            guestPreferences.arenaLayout = arenaLayoutPreference;
            guestPreferences.weaponType = itemTypePreference;
            guestPreferences.gameModeType = gameModeTypePreference;
            guestPreferences.excitementBuildingType = excitementBuildingTypePreference;

            // Replaces the guest's preferences object with the one built here.
            guest.preferences = guestPreferences;

        }

    }
}
