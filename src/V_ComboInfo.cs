/*
 * Describes a combo ability: its name, bar cost, display color, gamepad button sequence and an
 * array of effect values. The static Default_ functions map a combo name to built-in values
 * through string switches, and the constructors and GetDefault put those values together. The
 * single-name constructor always takes the level 1 effects. Names outside the known set get
 * fallback values instead of errors: the raw name as text, Spike's color, a bar cost of -1, a
 * one-element button array and an effects array holding a single zero. Instances keep the arrays
 * they are given, and the getters return those same arrays.
 */
using UnityEngine;

/*
 * Holds data of a combo
 * */
public class V_ComboInfo {

    private string name;
    private int barCost;
    private Color color;
    private Player.GamepadButton[] buttons;
    /// <summary>
    /// Effect values per combo; how many there are and what they mean differ by combo, e.g. Spike
    /// has two and Bolt has four.
    /// </summary>
    private float[] effectsArr;

    public V_ComboInfo(string name) {
        // Cost, color and buttons come from the defaults and the effects from level 1; e.g. new
        // V_ComboInfo("Healing") gets cost 1, buttons A,A,A,A and effects {70}.
        Setup(name, Default_GetBarCost(name), Default_GetColor(name), Default_GetButtons(name), Default_GetEffect(name, 1));
    }

    /// <summary>
    /// Same defaults as above, with the effects array supplied by the caller instead of the level 1
    /// table.
    /// </summary>
    public V_ComboInfo(string name, float[] effectsArr) {
        Setup(name, Default_GetBarCost(name), Default_GetColor(name), Default_GetButtons(name), effectsArr);
    }

    public V_ComboInfo(string name, int barCost, Color color, Player.GamepadButton[] buttons, float[] effectsArr) {
        Setup(name, barCost, color, buttons, effectsArr);
    }

    /// <summary>
    /// Arrays are stored by reference, so later changes the caller makes to them show through the
    /// getters.
    /// </summary>
    private void Setup(string name, int barCost, Color color, Player.GamepadButton[] buttons, float[] effectsArr) {
        this.name = name;
        this.barCost = barCost;
        this.color = color;
        this.buttons = buttons;
        this.effectsArr = effectsArr;
    }

    /// <summary>
    /// Returns the stored array itself, so changes to it alter this combo.
    /// </summary>
    public float[] GetEffectsArr() {
        return effectsArr;
    }

    public string GetName() {
        return name;
    }

    /// <summary>
    /// Localized display name via Localization.GetString; any name not listed is returned
    /// unchanged.
    /// </summary>
    public string GetNameText() {
        switch (name) {
            default:                return name;
            case "Spike":           return Localization.GetString(Localization.Key.Combo_Spike);
            case "Whirlwind":       return Localization.GetString(Localization.Key.Combo_Whirlwind);

            case "Healing":         return Localization.GetString(Localization.Key.Combo_Healing);
            case "Shield":          return Localization.GetString(Localization.Key.Combo_Shield);
            case "Flurry":          return Localization.GetString(Localization.Key.Combo_Flurry);
            case "Inspire":         return Localization.GetString(Localization.Key.Combo_Inspire);
            case "Earthshatter":    return Localization.GetString(Localization.Key.Combo_Earthshatter);
            case "Refresh":         return Localization.GetString(Localization.Key.Combo_Refresh);
            case "Bolt":            return Localization.GetString(Localization.Key.Combo_Bolt);

            case "SuperSlash":      return Localization.GetString(Localization.Key.Combo_SuperSlash);
            case "SuperSelf":       return Localization.GetString(Localization.Key.Combo_SuperSelf);
        }
    }

    /// <summary>
    /// Same mapping as GetNameText but through GetStringBitmap; names not listed come back
    /// unchanged.
    /// </summary>
    public string GetNameBitmap() {
        switch (name) {
            default:                return name;
            case "Spike":           return Localization.GetStringBitmap(Localization.Key.Combo_Spike);
            case "Whirlwind":       return Localization.GetStringBitmap(Localization.Key.Combo_Whirlwind);

            case "Healing":         return Localization.GetStringBitmap(Localization.Key.Combo_Healing);
            case "Shield":          return Localization.GetStringBitmap(Localization.Key.Combo_Shield);
            case "Flurry":          return Localization.GetStringBitmap(Localization.Key.Combo_Flurry);
            case "Inspire":         return Localization.GetStringBitmap(Localization.Key.Combo_Inspire);
            case "Earthshatter":    return Localization.GetStringBitmap(Localization.Key.Combo_Earthshatter);
            case "Refresh":         return Localization.GetStringBitmap(Localization.Key.Combo_Refresh);
            case "Bolt":            return Localization.GetStringBitmap(Localization.Key.Combo_Bolt);

            case "SuperSlash":      return Localization.GetStringBitmap(Localization.Key.Combo_SuperSlash);
            case "SuperSelf":       return Localization.GetStringBitmap(Localization.Key.Combo_SuperSelf);
        }
    }

    public Color GetColor() {
        return color;
    }

    public int GetBarCost() {
        return barCost;
    }

    public Player.GamepadButton[] GetButtons() {
        return buttons;
    }

    // Static functions

    public static Color Default_GetColor(string name) {
        // The default label shares Spike's case, so unknown names get Spike's color (255, 227, 0).
        // Several combos share a color, e.g. Healing, Shield, Refresh and Inspire all use (36,
        // 225, 0).
        switch (name) {
            default:
            case "Spike":           return MyUtils.GetColor255(255f, 227f, 0f);

            case "Whirlwind":       return MyUtils.GetColor255(0f, 160f, 255f);

            case "Healing":         return MyUtils.GetColor255(36f, 225f, 0f);
            case "Shield":          return MyUtils.GetColor255(36f, 225f, 0f);
            case "Flurry":          return MyUtils.GetColor255(255f, 127f, 28f);
            case "Refresh":         return MyUtils.GetColor255(36f, 225f, 0f);
            case "Bolt":            return MyUtils.GetColor255(255f, 227f, 0f);

            case "Inspire":         return MyUtils.GetColor255(36f, 225f, 0f);
            case "Earthshatter":    return MyUtils.GetColor255(255f, 127f, 28f);

            case "SuperSlash":      return MyUtils.GetColor255(255f, 58f, 242f);
            case "SuperSelf":       return MyUtils.GetColor255(255f, 58f, 242f);
        }
    }

    /// <summary>
    /// Costs are 1 for the basic combos, 2 for Inspire and Earthshatter, and 4 for SuperSlash and
    /// SuperSelf; any name not listed gets -1.
    /// </summary>
    public static int Default_GetBarCost(string name) {
        switch (name) {
            case "Spike":           return 1;
            case "Whirlwind":       return 1;

            case "Healing":         return 1;
            case "Shield":          return 1;
            case "Flurry":          return 1;
            case "Refresh":         return 1;
            case "Bolt":            return 1;

            case "Inspire":         return 2;
            case "Earthshatter":    return 2;

            case "SuperSlash":      return 4;
            case "SuperSelf":       return 4;
        }
        return -1;
    }

    /// <summary>
    /// Each known combo maps to a freshly allocated four-button array, so changing one result does
    /// not affect another.
    /// </summary>
    public static Player.GamepadButton[] Default_GetButtons(string name) {
        switch (name) {
            case "Spike":           return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y };
            
            case "Whirlwind":       return new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X };

            case "Healing":         return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A };
            case "Shield":          return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B };
            case "Flurry":          return new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.Y };
            case "Inspire":         return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.A };
            case "Earthshatter":    return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.Y };

            case "SuperSlash":      return new Player.GamepadButton[] { Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B };
            case "Refresh":         return new Player.GamepadButton[] { Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A };
            case "Bolt":            return new Player.GamepadButton[] { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X };
            case "SuperSelf":       return new Player.GamepadButton[] { Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A, Player.GamepadButton.A };
        }
        // Unknown names get a single element holding the enum's default value, not a four-button
        // sequence.
        return new Player.GamepadButton[1];
    }

    /// <summary>
    /// Looks up effect values by combo and level; only levels 1 to 3 are listed. A known combo with
    /// any other level breaks out of its inner switch and, like an unknown combo, gets {0}.
    /// Example: ("Bolt", 2) returns {220, 1.3, 8, 50}, while ("Bolt", 4) returns {0}.
    /// </summary>
    public static float[] Default_GetEffect(string combo, int level) {
        switch (combo) {
            case "Spike":
                switch (level) {
                    case 1: return new float[] { 50f, 60f };
                    case 2: return new float[] { 65f, 75f };
                    case 3: return new float[] { 80f, 90f };
                }
                break;
            case "Whirlwind":
                switch (level) {
                    case 1: return new float[] { 35f };
                    case 2: return new float[] { 42f };
                    case 3: return new float[] { 50f };
                }
                break;
            case "Shield":
                switch (level) {
                    case 1: return new float[] { 10f, 20f };
                    case 2: return new float[] { 10f, 25f };
                    case 3: return new float[] { 10f, 30f };
                }
                break;
            case "Healing":
                switch (level) {
                    case 1: return new float[] { 70f };
                    case 2: return new float[] { 125f };
                    case 3: return new float[] { 200f };
                }
                break;
            case "Refresh":
                switch (level) {
                    case 1: return new float[] { 3f, 4f };
                    case 2: return new float[] { 4f, 4.5f };
                    case 3: return new float[] { 5f, 5f };
                }
                break;
            case "Bolt":
                switch (level) {
                    case 1: return new float[] { 160f, 1f, 5f, 30f };
                    case 2: return new float[] { 220f, 1.3f, 8f, 50f };
                    case 3: return new float[] { 310f, 1.6f, 15f, 80f };
                }
                break;
            case "Inspire":
                switch (level) {
                    case 1: return new float[] { 90f, 20f };
                    case 2: return new float[] { 120f, 25f };
                    case 3: return new float[] { 140f, 30f };
                }
                break;
            case "Flurry":
                switch (level) {
                    case 1: return new float[] { 2f };
                    case 2: return new float[] { 3f };
                    case 3: return new float[] { 4f };
                }
                break;
            case "Earthshatter":
                switch (level) {
                    case 1: return new float[] { 100f, 15f };
                    case 2: return new float[] { 125f, 22f };
                    case 3: return new float[] { 150f, 30f };
                }
                break;
            case "SuperSlash":
                switch (level) {
                    case 1: return new float[] { 180f };
                    case 2: return new float[] { 200f };
                    case 3: return new float[] { 250f };
                }
                break;
            case "SuperSelf":
                switch (level) {
                    case 1: return new float[] { 8f };
                    case 2: return new float[] { 11f };
                    case 3: return new float[] { 15f };
                }
                break;
        }
        return new float[] { 0f };
    }

    /// <summary>
    /// Builds a combo from all the defaults at the given level, or returns null for names outside
    /// the eleven listed. Example: ("Inspire", 2) gives cost 2, buttons A,Y,Y,A and effects {120,
    /// 25}; level 5 still returns a combo, but with effects {0}.
    /// </summary>
    public static V_ComboInfo GetDefault(string name, int level) {
        switch (name) {
            case "Spike":
            case "Whirlwind":

            case "Healing":
            case "Shield":
            case "Flurry":
            case "Refresh":
            case "Bolt":

            case "Inspire":
            case "Earthshatter":

            case "SuperSlash":
            case "SuperSelf":
                return new V_ComboInfo(name, Default_GetBarCost(name), Default_GetColor(name), Default_GetButtons(name), Default_GetEffect(name, level));
        }
        return null;
    }

}
