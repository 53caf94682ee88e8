/*
 * Holds global build settings and paths: compile-time flags, the current version and the list of
 * earlier versions, data folder locations under Application.dataPath, file extensions and physics
 * layer masks. InitFolders creates the writable folders at startup. The version helpers map
 * save-file version bytes and strings onto the order of prevVersions, which runs oldest to newest.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class GameHandler : MonoBehaviour {

    /// <summary>
    /// These are const, so any code testing them is fixed when the build is compiled.
    /// </summary>
    public const bool DEBUG_AUTO_CONTINUE = false;
    public const bool SKIP_INTRO = false;
    public const bool DEBUG_MESSAGES = false;
    public const bool MULTIPLAYER_TESTING = true;
    public const bool DEBUG_ALLOW_EDITING_DEFAULT_UNITS = false;

    public const bool analytics = false;

    public const bool steamworks = false;
    public const bool steamworks_Stats = true;
    public const bool steamworks_Workshop = true;
    public const int appId = 0;

    public const int STEAMWORKS_DLC_APPID_CHALLENGES = 0;
    public const int STEAMWORKS_DLC_APPID_MINION_FOOTBALL = 0;

    public const string version = "0.08";
    public const string versionDate = "23-01-2019";

    /// <summary>
    /// Listed oldest first; the version helpers rely on this order.
    /// </summary>
    private static readonly string[] prevVersions = new string[] { "0.00", "0.01", "0.02", "0.03", "0.04", "0.05", "0.06", "0.07" };
    /// <summary>
    /// A version's byte is its index in prevVersions, and the current version gets the next index,
    /// here 8.
    /// </summary>
    public static readonly byte versionByte = (byte) prevVersions.Length;

    public static void InitFolders()
    {
        // Creates each of seven folders only if it is missing; MapSpawns, the _Default folders,
        // BackupUnits and Workshop are not created here.
        if (!Directory.Exists(GameHandler.LOC_DATA))
        {
            Directory.CreateDirectory(GameHandler.LOC_DATA);
        }
        if (!Directory.Exists(GameHandler.LOC_ANIMATIONS))
        {
            Directory.CreateDirectory(GameHandler.LOC_ANIMATIONS);
        }
        if (!Directory.Exists(GameHandler.LOC_ANIMATIONTYPES))
        {
            Directory.CreateDirectory(GameHandler.LOC_ANIMATIONTYPES);
        }
        if (!Directory.Exists(GameHandler.LOC_UNITINFO))
        {
            Directory.CreateDirectory(GameHandler.LOC_UNITINFO);
        }
        if (!Directory.Exists(GameHandler.LOC_TEXTURES))
        {
            Directory.CreateDirectory(GameHandler.LOC_TEXTURES);
        }
        if (!Directory.Exists(LOC_CUSTOMSOUNDS))
        {
            Directory.CreateDirectory(LOC_CUSTOMSOUNDS);
        }
        if (!Directory.Exists(GameHandler.LOC_NINJATYCOON_SAVES))
        {
            Directory.CreateDirectory(GameHandler.LOC_NINJATYCOON_SAVES);
        }
    }

    public static void OpenURL(string url) {
        Application.OpenURL(url);
    }

    public static string GetVersionFromByte(byte b)
    {
        // Byte 8 returns version "0.08"; bytes 0 to 7 index prevVersions, so 3 gives "0.03". Any
        // byte above 8 falls outside the array and throws.
        if (b == versionByte)
        {
            return GameHandler.version;
        }
        else
        {
            return prevVersions[(int) b];
        }
    }

    public static List<string> GetPreviousSaveVersions()
    {
        return GetPreviousSaveVersions(GameHandler.version);
    }

    public static List<string> GetPreviousSaveVersions(string testVersion)
    {
        // Returns testVersion and every later entry of prevVersions: "0.05" gives "0.05", "0.06",
        // "0.07". A version absent from the array gives an empty list.
        List<string> result = new List<string>();
        bool foundTest = false;
        foreach (string vers in prevVersions)
        {
            if (vers == testVersion)
            {
                foundTest = true;
            }

            if (foundTest)
            {
                result.Add(vers);
            }
        }

        return result;
    }

    // Incoming compareVersion = translates to old test if testVersion is older or they are equal
    public static bool IsOldOrEqualVersion(string testVersion, string compareVersion)
    {
        // Otherwise it scans oldest to newest. ("0.02", "0.05") meets "0.02" first and returns
        // true; ("0.05", "0.02") meets "0.02" first and breaks to false. A testVersion not in the
        // list, such as "0.08", also ends false.
        if (testVersion == compareVersion) return true;

        foreach (string vers in prevVersions)
        {
            // We found the test version FIRST, return true (It's old)
            if (vers == testVersion)
            {
                return true;
            }

            // We found the compare version FIRST, return false (It's new)
            if (vers == compareVersion)
            {
                break;
            }
        }
        return false;
    }

    #region Variables
    /// <summary>
    /// All locations hang off Application.dataPath, and folder paths end with '/', so file names
    /// are appended directly.
    /// </summary>
    public static readonly string LOC_DATA = Application.dataPath + "/Data/";
    public static readonly string LOC_MAPSPAWNS = Application.dataPath + "/Data/MapSpawns/";

    public static readonly string LOC_ANIMATIONS = Application.dataPath + "/Data/Animations/";
    public static readonly string LOC_ANIMATIONTYPES = Application.dataPath + "/Data/AnimationTypes/";

    public static readonly string LOC_UNITINFO = Application.dataPath + "/Data/Units/";

    public static readonly string LOC_TEXTURES = Application.dataPath + "/Data/Textures/";

    public static readonly string LOC_DEFAULT_ANIMATIONS = Application.dataPath + "/Data/_Default/Animations/";
    public static readonly string LOC_DEFAULT_ANIMATIONTYPES = Application.dataPath + "/Data/_Default/AnimationTypes/";

    public static readonly string LOC_CUSTOMSOUNDS = Application.dataPath + "/Data/Sounds/";

    public static readonly string LOC_BACKUPUNITS = Application.dataPath + "/Data/BackupUnits/";

    public static readonly string LOC_NINJATYCOON_SAVES = Application.dataPath + "/Saves/";

    public static readonly string LOC_WORKSHOP = Application.dataPath + "/Workshop/";

    public static readonly string FILE_CUSTOMUV = Application.dataPath + "/Data/CustomUV.txt";
    public static readonly string FILE_GAMESTATESTATS = Application.dataPath + "/Data/Stats.hks";

    public const string fileExtention_NinjaInfo = "ini";
    public const string fileExtention_UnitInfo = "hku";
    public const string fileExtention_AnimationType = "hkt";
    public const string fileExtention_Animation = "hka";
    public const string fileExtention_MapSpawns = "hkm";
    public const string fileExtention_NinjaTycoonSave = "svb";
    public const string fileExtention_CustomSound = "wav";

    #endregion

    #region Layermask
    /// <summary>
    /// Bit masks for physics queries: 256 is layer 8 and 16384 is layer 14. layerMaskExceptObjects
    /// sets every bit except 14, and 4352 is 256 + 4096, which covers layers 8 and 12.
    /// </summary>
    public static int layerMaskObstacles = 256; // Obstacles
    public static int layerMaskObjects = 16384; // Objects on map
    public static int layerMaskExceptObjects = ~(16384);
    public static int layerMaskPathBlockers = 4352;
    #endregion

    public enum GAME
    {
        HyperKnights,
        HyperKnightsBattles,
        NinjaTycoon,
        BattleRoyaleTycoon
    };

    // Determine what game to compile
    public const GAME game = GAME.BattleRoyaleTycoon;
}
