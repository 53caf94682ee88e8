/*
 * Holds static state and lookup helpers for an ink-painting mode: a single ink balance,
 * paint-color and area mappings from pixel colors, and per-level upgrade data for headquarters
 * buildings. Init prepares the building info and the headquarters level table, so it must run
 * before any upgrade is applied. BuildingUpgradeInfo.ApplyUpgrade sends work by building type to
 * the matching subclass. The subclass looks up the level entry and pushes its numbers into the
 * building's garrison and generator logic.
 */
using UnityEngine;
using CodeMonkey.Utils;

public static class Inklings {

    public enum PaintColor {
        NULL, None, Blue, Red
    }

    public enum BuildingType {
        Harvester, Headquarters, InkTransporter, Outpost,
    }

    public const float INK_QUADRANT_SIZE = 5f;
    public const PaintColor playerPaintColor = PaintColor.Blue;

    /// <summary>
    /// Filled on the first call to GetPaintColorArr and reused after that.
    /// </summary>
    private static PaintColor[] paintColorArr;

    /// <summary>
    /// The building info is set up before the headquarters level table.
    /// </summary>
    public static void Init() {
        V_ObjectInfo_InkBuilding.Init();
        BuildingUpgradeInfo_Headquarters.Init();
    }



    //Ink
    private static int inkAmount = 0;
    public static int GetInkAmount() {
        return inkAmount;
    }
    public static void AddInkAmount(int amount) {
        inkAmount += amount;
    }
    public static void RemoveInkAmount(int amount) {
        // Nothing here checks the balance, so the amount can go below zero. TrySpendInk is the
        // path that checks first.
        inkAmount -= amount;
    }
    public static bool TrySpendInk(int amount) {
        // For example, with 40 ink a cost of 50 returns false and leaves 40 in place, while a cost
        // of 40 leaves 0 and returns true.
        if(inkAmount >= amount) {
            RemoveInkAmount(amount);
            return true;
        }
        return false;
    }



    public static PaintColor[] GetPaintColorArr() {
        // Holds every PaintColor member in declaration order, NULL included.
        if(paintColorArr == null) paintColorArr = (PaintColor[])System.Enum.GetValues(typeof(PaintColor));
        return paintColorArr;
    }

    public static Color GetColor(PaintColor paintColor) {
        switch (paintColor) {
            // Any value outside the enum falls through to the same color as NULL.
            default:
            case PaintColor.NULL: return MyUtils.GetColorFromString("ff00ff");
            case PaintColor.None: return MyUtils.GetColorFromString("ffffff");
            case PaintColor.Blue: return MyUtils.GetColorFromString("006dd3");
            case PaintColor.Red:  return MyUtils.GetColorFromString("cd0000");
        }
    }

    /// <summary>
    /// Only an exact zero in all three RGB channels gives NULL. Every other pixel gives None, alpha
    /// is ignored, and Blue or Red never come back from here.
    /// </summary>
    public static PaintColor GetPaintColorFromPixelColor(Color pixelColor) {
        if(pixelColor.r == 0 && pixelColor.g == 0 && pixelColor.b == 0) {
            return PaintColor.NULL;
        }
        return PaintColor.None;
    }

    public static int GetAreaIndexFromPixelColor(Color pixelColor) {
        // The hex string is upper-cased before matching. Any string not listed falls through to
        // the default and returns 0, the same as "000000".
        switch (MyUtils.GetStringFromColor(pixelColor).ToUpper()) {
            default:
            case "000000": return 0;
            case "110000": return 1;
            case "220000": return 2;
            case "330000": return 3;
            case "440000": return 4;
            case "550000": return 5;
            case "660000": return 6;
            case "770000": return 7;
            case "880000": return 8;
            case "990000": return 9;
            case "AA0000": return 10;
            case "BB0000": return 11;
            case "CC0000": return 12;
            case "DD0000": return 13;
            case "EE0000": return 14;
            case "FF0000": return 15;
        }
    }

    public static bool TryUpgradeBuilding(V_ObjectInfo_InkBuilding inkBuilding) {
        
        return true;
    }

    /// <summary>
    /// Base type for per-level upgrade data. The base CanUpgrade always allows an upgrade, and
    /// subclasses narrow it.
    /// </summary>
    public class BuildingUpgradeInfo {
        public int level;
        public int cost;

        public virtual bool CanUpgrade() {
            return true;
        }

        public static void ApplyUpgrade(V_ObjectInfo_InkBuilding inkBuilding, int level) {
            BuildingType buildingType = inkBuilding.buildingType;
            // Only Headquarters is sent on to a subclass. For every other building type this call
            // does nothing.
            switch (buildingType) {
                case BuildingType.Headquarters:
                    BuildingUpgradeInfo_Headquarters.ApplyUpgrade(inkBuilding, level);
                    break;
            }
        }
    }

    public class BuildingUpgradeInfo_Headquarters : BuildingUpgradeInfo {
        /// <summary>
        /// Indexed by level, so each entry's level field should match its position in the array.
        /// </summary>
        public static BuildingUpgradeInfo_Headquarters[] levelArr;

        public int maxGarrison;
        public int inkAmountPerCooldown;
        public float spawnRateCooldownTimer;
        public float sendRateCooldownTimer;

        /// <summary>
        /// Must run before CanUpgrade or ApplyUpgrade, which both read levelArr.
        /// </summary>
        public static void Init() {
            levelArr = new BuildingUpgradeInfo_Headquarters[] {
                new BuildingUpgradeInfo_Headquarters() { level = 0, cost = 0,    maxGarrison = 50, inkAmountPerCooldown =  5, spawnRateCooldownTimer = 0.8f, sendRateCooldownTimer = 0.1f },
                new BuildingUpgradeInfo_Headquarters() { level = 1, cost = 1000, maxGarrison = 60, inkAmountPerCooldown = 50, spawnRateCooldownTimer = 0.8f, sendRateCooldownTimer = 0.1f },
            };
        }

        public override bool CanUpgrade() {
            // With two entries, level 0 gives 1 < 2, so an upgrade is allowed. Level 1 gives 2 <
            // 2, so it is not.
            return level + 1 < levelArr.Length;
        }

        public static void ApplyUpgrade(V_ObjectInfo_InkBuilding inkBuilding, int level) {
            // A level at or beyond levelArr.Length throws IndexOutOfRangeException.
            BuildingUpgradeInfo_Headquarters levelInfo = levelArr[level];
            levelInfo.ApplyUpgrade(inkBuilding);
        }

        public void ApplyUpgrade(V_ObjectInfo_InkBuilding inkBuilding) {
            // The building keeps a reference to the shared level entry, not its own copy. After
            // this, the entry's values go into the garrison and the three logic components.
            inkBuilding.upgradeInfo = this;
            inkBuilding.garrison.SetGarrisonAmountMax(maxGarrison);
            inkBuilding.vObject.GetLogic<V_ObjectLogic_ResourceGenerator>().SetGenerateResourceAmount(inkAmountPerCooldown);
            inkBuilding.vObject.GetLogic<V_ObjectLogic_InkBlobGenerator>().SetCooldownTimer(spawnRateCooldownTimer);
            inkBuilding.vObject.GetLogic<V_ObjectLogic_SpawnerInkBlobs>().SetSpawnCooldownTimer(sendRateCooldownTimer);
        }
    }


}
