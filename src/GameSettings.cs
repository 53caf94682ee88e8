using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Settings of the game being started: the skin and hair colours new units are drawn from.
/// </summary>
public static class GameSettings {

    private static List<int> skinColorIndexList;
    private static List<int> hairColorIndexList;

    public static void Global_Init() {
        GameState.InitConstantArrays();
        PrepareNewGameUseAll();
    }

    /// <summary>
    /// Lets a new game use every colour of GameState's palettes.
    /// </summary>
    public static void PrepareNewGameUseAll() {
        skinColorIndexList = Enumerable.Range(0, GameState.GetMaxSkinColorCount()).ToList();
        hairColorIndexList = Enumerable.Range(0, GameState.GetMaxHairColorCount()).ToList();
    }

    /// <summary>
    /// Workshop content was reloaded: the colour choice is made again over the palettes.
    /// </summary>
    public static void RecheckWorkshop() {
        PrepareNewGameUseAll();
    }

    public static int GetRandomIndex_SkinColor() {
        return MyUtils.GetRandomItemFromList(skinColorIndexList);
    }

    public static int GetRandomIndex_HairColor() {
        return MyUtils.GetRandomItemFromList(hairColorIndexList);
    }
}
