/*
 * Gives static access to one SpriteHolder, created on first use from the SpriteHolder prefab so
 * its Inspector references come with it. Key and gamepad icons are built by name through
 * GetButtonSprite and cached. CompressLowMemory walks the public fields by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Art and unit prefabs shared by every scene, loaded once from Resources/SpriteHolder and kept
/// across scene loads.
/// </summary>
public class SpriteHolder : MonoBehaviour {

    [System.Serializable]
    public struct NinjaTycoonResourceIcon {
        public NinjaTycoon.Resource.Type resourceType;
        public Sprite sprite;
    }

    [System.Serializable]
    public struct NinjaTycoonEquipIcon {
        public NinjaTycoon.Equip.Type equipType;
        public Sprite sprite;
    }

    private static SpriteHolder _instance;
    public static SpriteHolder instance {
        get {
            if (_instance == null) {
                // _instance is private and set only here, so the prefab copy is the only holder
                // this getter returns.
                _instance = Instantiate(Resources.Load<GameObject>("SpriteHolder")).GetComponent<SpriteHolder>();
                // Kept alive across scene loads, so _instance stays valid and the prefab is not
                // instantiated again.
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public Transform t_pfV_Unit_NinjaTycoon;
    public Transform t_pfV_Unit_Basic;

    public NinjaTycoonResourceIcon[] ninjaTycoonResourceIconArr = new NinjaTycoonResourceIcon[0];
    public NinjaTycoonEquipIcon[] ninjaTycoonEquipIconArr = new NinjaTycoonEquipIcon[0];

    public Texture2D inklingsMapTexture;
    public Font f_Curzon_Regular, f_Milibus_Bold;

    public Sprite s_Tree_1_Grass, s_Tree_1_Desert, s_Tree_1_Volcano, s_Tree_2_Grass, s_Tree_2_Desert, s_Tree_2_Volcano,
        s_Tree_3_Grass, s_Tree_3_Desert, s_Tree_3_Volcano;
    public Sprite s_Worker, s_TriangleSides, s_Circle, s_KeyboardSquare, s_GamepadButton_XY, s_RouteVisual_Circle,
        keyboardXY, keyboardEmptyKey;

    public Material m_White, m_UnitSpriteSheet, m_DefaultUnitSpriteSheet, m_PeasantSpriteSheet, m_OgreSpriteSheet,
        m_EnemyMinionFootball, m_EnemyMinionSpriteSheet, m_FriendlyMinionSpriteSheet, m_BattlesEnemyMinionSpriteSheet,
        m_BattlesFriendlyMinionSpriteSheet, m_EnemyShielderSpriteSheet, m_FriendlyShielderSpriteSheet,
        m_EnemyArrowSpriteSheet, m_FriendlyArrowSpriteSheet;

    // Key and button icons have no art here: each key or button gets its own blank sprite, named after it.
    private static readonly Dictionary<string, Sprite> buttonSpriteDic = new Dictionary<string, Sprite>();

    /// <summary>
    /// The name is the prefix, the KeyCode's enum name and an optional color suffix; for example,
    /// KeyCode.Space in blue gives Key_Space_Blue.
    /// </summary>
    public static Sprite GetSprite(KeyCode keyCode) => GetButtonSprite("Key_" + keyCode);
    public static Sprite GetSpriteBlue(KeyCode keyCode) => GetButtonSprite("Key_" + keyCode + "_Blue");
    public static Sprite GetSpriteYellow(KeyCode keyCode) => GetButtonSprite("Key_" + keyCode + "_Yellow");
    public static Sprite GetSpriteRed(KeyCode keyCode) => GetButtonSprite("Key_" + keyCode + "_Red");
    public static Sprite GetSpriteGreen(KeyCode keyCode) => GetButtonSprite("Key_" + keyCode + "_Green");

    public static Sprite GetSprite(InputHandler.GamepadType gamepadType, InputHandler.ButtonAction buttonAction) {
        return GetButtonSprite(gamepadType + "_" + buttonAction);
    }

    private static Sprite GetButtonSprite(string name) {
        if (!buttonSpriteDic.TryGetValue(name, out Sprite sprite)) {
            // BlankArt.Sprite runs at most once per name, so every caller gets the same Sprite
            // object for a key.
            sprite = BlankArt.Sprite(name);
            buttonSpriteDic[name] = sprite;
        }
        return sprite;
    }

    /// <summary>
    /// In low memory mode the unit sprite sheets are kept compressed.
    /// </summary>
    public static void CompressLowMemory() {
        if (!Options.LowMemoryMode) return;
        // GetFields with no flags lists only public fields, so the private dictionary is skipped.
        // Reading each field through instance creates the holder if needed.
        foreach (FieldInfo field in typeof(SpriteHolder).GetFields()) {
            // Every public field holding a Material whose main texture is a Texture2D is
            // compressed. Null fields, arrays and other textures fail the pattern and are passed
            // over.
            if (field.GetValue(instance) is Material material && material.mainTexture is Texture2D texture) {
                texture.Compress(false);
            }
        }
    }
}
