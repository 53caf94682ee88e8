/*
 * Holds fixed palettes of skin and hair colors, built from 0–255 RGB values, and hands them out by
 * index. InitConstantArrays must run before any getter; until then both arrays are null and every
 * getter throws. Callers should keep indexes between 0 and the matching count getter minus one.
 */
using UnityEngine;

public static class GameState {

    private static Color[] skinColorArray;
    private static Color[] hairColorArray;

    public static void InitConstantArrays() {
        skinColorArray = new Color[] {
            global::MyUtils.GetColor255(255, 233, 198),
            global::MyUtils.GetColor255(255, 216, 160),
            global::MyUtils.GetColor255(216, 193, 159),
            global::MyUtils.GetColor255(216, 172, 108),
            global::MyUtils.GetColor255(216, 151, 116),
            global::MyUtils.GetColor255(209, 146, 95),
            global::MyUtils.GetColor255(191, 135, 89),
            global::MyUtils.GetColor255(134, 100, 76),
            global::MyUtils.GetColor255(61, 45, 34),
        };
        hairColorArray = new Color[] {
            global::MyUtils.GetColor255(80, 61, 48),
            global::MyUtils.GetColor255(212, 182, 12),
            global::MyUtils.GetColor255(91, 70, 54),
            global::MyUtils.GetColor255(0, 0, 0),
            global::MyUtils.GetColor255(91, 91, 91),
            global::MyUtils.GetColor255(188, 188, 188),
            global::MyUtils.GetColor255(86, 67, 54),
        };
    }

    /// <summary>
    /// An index outside 0 to GetMaxSkinColorCount() minus 1 throws IndexOutOfRangeException,
    /// because nothing clamps or wraps it.
    /// </summary>
    public static Color GetSkinColor(int skinColorIndex) {
        return skinColorArray[skinColorIndex];
    }

    public static int GetMaxSkinColorCount() {
        return skinColorArray.Length;
    }

    public static Color GetHairColor(int hairColorIndex) {
        return hairColorArray[hairColorIndex];
    }

    public static int GetMaxHairColorCount() {
        return hairColorArray.Length;
    }
}
