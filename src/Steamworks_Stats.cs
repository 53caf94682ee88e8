/*
 * Keeps Steam stats and leaderboard state in static fields behind a single MonoBehaviour instance.
 * Awake stores that instance, and leaderboard lookups need it because their asynchronous find
 * results are routed to its OnLeaderboardFindResult. A Leaderboard entry asks Steam for the board
 * named after its enum value. When the result arrives, the returned name is matched back to
 * entries, which store the handle and from then on upload scores with keep-best. Stats delivered
 * for the fixed game ID with an OK result are copied into eight static counters.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;

public class Steamworks_Stats : MonoBehaviour {

    /// <summary>
    /// The last eight members share their names with the stats read in OnUserStatsReceived; the
    /// first three have no counter here.
    /// </summary>
    public enum Stat {
        UnitKilled, UnitStunned, BattlePlayed,

        NinjasRecruited,
        RaidersKilled,
        MissionsCompleted,
        EquipmentCrafted,
        BuildingsConstructed,
        NinjasRecruitedTotal,
        MaxNinjas,
        MaxNinjasTotal
    }

    private static Steamworks_Stats instance;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;

    private static int stat_ninjasRecruited         = 0;
    private static int stat_raidersKilled           = 0;
    private static int stat_missionsCompleted       = 0;
    private static int stat_equipmentCrafted        = 0;
    private static int stat_buildingsConstructed    = 0;
    private static int stat_ninjasRecruitedTotal    = 0;
    private static int stat_maxNinjas               = 0;
    private static int stat_maxNinjasTotal          = 0;

    private static bool init = false;

    private static List<Leaderboard> leaderboardList = new List<Leaderboard>();
    public class Leaderboard {
        public enum Name {
            mostKillsSingleBattle, mostStunsSingleBattle, mostUnitTypesBattle, totalKillCount, arcadeTimeSurvived, timeToFirstMaxNinja
        }

        public Name name;
        public string id;
        public SteamLeaderboard_t lead;
        /// <summary>
        /// Becomes true only through SetLeaderboard, and decides whether UploadScore submits or
        /// searches first.
        /// </summary>
        public bool set;

        public Leaderboard() {
            name = Name.mostKillsSingleBattle;
            set = false;
        }

        public void TrySetLeaderboard() {
            // Returns at once when the handle is known, so repeat calls start no extra searches;
            // instance must already be set by Awake.
            if (set) return;

            SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(name.ToString());
            CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(hSteamAPICall);
        }

        public void UploadScore(int score) {
            if (set) {
                // Sends one detail value of zero, and Steam keeps the better of the new and stored
                // score.
                var hSteamAPICall = SteamUserStats.UploadLeaderboardScore(lead, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, new int[1], 1);
                CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded).Set(hSteamAPICall);
            } else {
                // Without a handle this score is not kept: a find is started, and only calls made
                // after SetLeaderboard runs upload anything.
                Debug.Log(name + " leaderboard not set!");

                SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(name.ToString());

                CallResult<LeaderboardFindResult_t>.Create(instance.OnLeaderboardFindResult).Set(hSteamAPICall);
            }
        }

        public void SetLeaderboard(SteamLeaderboard_t lead) {
            this.lead = lead;

            set = true;
            Debug.Log(name + " Leaderboard initialized");
        }
    }

    private static Leaderboard GetLeaderboard(Leaderboard.Name leaderboardName) {
        foreach (Leaderboard lead in leaderboardList) {
            if (lead.name == leaderboardName) return lead;
        }

        return null;
    }

    private static Leaderboard GetLeaderboard(SteamLeaderboard_t lead) {
        foreach (Leaderboard l in leaderboardList) {
            // Returns the first entry holding this handle, or null, which the upload callback logs
            // as "NULL".
            if (l.lead == lead) return l;
        }

        return null;
    }

    /// <summary>
    /// Matches by leaderboard name, so only leaderboards whose name equals the given string get the
    /// handle.
    /// </summary>
    private static void TrySetLeaderboard (string id, SteamLeaderboard_t lead) {
        foreach (Leaderboard l in leaderboardList) {
            // Every entry with the matching name receives the handle, so duplicates in the list
            // are all set.
            if (l.name.ToString() == id) l.SetLeaderboard(lead);
        }
    }

    private void Awake() {
        instance = this;
        // The component disables itself right after registering, but the static instance stays
        // usable for callbacks.
        this.enabled = false;
    }

    void Start() {
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback) {
        Debug.Log("value.GameID: " + pCallback.m_nGameID);

        // Callbacks for any other game ID are ignored before the result is checked.
        if (pCallback.m_nGameID != 851930ul) return;

        if (pCallback.m_eResult != EResult.k_EResultOK) {
            Debug.LogError("Failed to download stats, " + pCallback.m_eResult);
            return;
        }

        // Each value is written straight into its static counter through out, looked up by these
        // exact stat names.
        SteamUserStats.GetStat("ninjasRecruited", out stat_ninjasRecruited);
        SteamUserStats.GetStat("raidersKilled", out stat_raidersKilled);
        SteamUserStats.GetStat("missionsCompleted", out stat_missionsCompleted);
        SteamUserStats.GetStat("equipmentCrafted", out stat_equipmentCrafted);
        SteamUserStats.GetStat("buildingsConstructed", out stat_buildingsConstructed);
        SteamUserStats.GetStat("ninjasRecruitedTotal", out stat_ninjasRecruitedTotal);
        SteamUserStats.GetStat("maxNinjas", out stat_maxNinjas);
        SteamUserStats.GetStat("maxNinjasTotal", out stat_maxNinjasTotal);
    }

    public static void ResetAllStats() {
    }

    public static void TriggerStats(Stat stat, int amount = 1) {
    }

    public static void SendAllStats() {
    }

    static void OnUserStatsStored(UserStatsStored_t pCallback) {
        // Only failures for the fixed game ID are logged; successes and other IDs pass silently.
        if (pCallback.m_nGameID == 851930ul) {
            if (pCallback.m_eResult != EResult.k_EResultOK) {
                Debug.LogError("Failed to Store stats, " + pCallback.m_eResult);
                return;
            }
        }
    }

    // STEAM FUNCTIONS

    public static bool IsAchievementDone(string ach) {
        return false;
    }

    public static bool TryAchievementFirstTime(string ach) {
        return false;
    }

    public static void TryAchievement(string ach) {
    }

    private static void Achievement(string ach) {
    }

    //leaderboards
    private CallResult<LeaderboardFindResult_t> LeaderboardFindResult;

    public static void UploadLeaderboardScores(Leaderboard.Name leaderboardName, int value) {
    }

    private static void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
        if (pCallback.m_bSuccess == 1) {
            Leaderboard lead = GetLeaderboard(pCallback.m_hSteamLeaderboard);
            Debug.Log("Leaderboard " + (lead == null ? "NULL" : "" + lead.name) + "; Score submit: " + pCallback.m_nScore + "; Score changed: " + (pCallback.m_bScoreChanged == 1));

        } else {
            Debug.Log("Leaderboard submit failed!");
        }
    }

    private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure) {
        // On success the board's name is read back from Steam through the returned handle, because
        // matching entries is done by name.
        if (!bIOFailure && pCallback.m_bLeaderboardFound != 0) {
            TrySetLeaderboard(SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard), pCallback.m_hSteamLeaderboard);
        } else {
            Debug.Log("Leaderboard find result: " + bIOFailure + " " + pCallback.m_bLeaderboardFound);
        }
    }
}
