/*
 * Holds sprites, materials, shaders and textures assigned in the Inspector and exposes them
 * through a static instance set in Awake, so other code reaches these assets via
 * NinjaTycoonInspectorContainer.i. Two serialized arrays map sprites to default tints and research
 * types to icons. The lookup methods scan these arrays linearly.
 */
using UnityEngine;

public class NinjaTycoonInspectorContainer : MonoBehaviour {

    /// <summary>
    /// Null until this component's Awake runs, and the Awake of any later instance overwrites it.
    /// </summary>
    public static NinjaTycoonInspectorContainer i;

    [System.Serializable]
    public struct SpriteDefaultColor {
        public Sprite sprite;
        public Color tint;
    }

    [System.Serializable]
    public struct ResearchIcon {
        public NinjaTycoon.Research.Type researchType;
        public Sprite sprite;
    }

    public SpriteDefaultColor[] spriteDefaultColorArr;
    public ResearchIcon[] researchIconArr;

    public Sprite s_Tree_11;
    public Sprite s_Tree_12;
    public Sprite s_Tree_13;
    public Sprite s_Tree_21;
    public Sprite s_Tree_22;
    public Sprite s_Tree_23;
    public Sprite s_Tree_31;
    public Sprite s_Tree_32;
    public Sprite s_Tree_33;
    public Sprite s_HireWorker;
    public Sprite s_HireNinja;
    public Sprite s_WoodBundle;
    public Sprite s_Bush_1;
    public Sprite s_Bush_2;
    public Sprite s_Bush_3;
    public Sprite s_Bush_4;
    public Sprite s_Bush_5;
    public Sprite s_Shuriken;
    

    public Material m_Shuriken;
    public Material m_Ninja;


    public Shader sh_EndlessSpritesSolidColor;
    public Shader sh_EndlessSpritesDefault;


    public Texture2D spritesheetNinjaBase;
    public Texture2D spritesheetNinjaHead;
    public Texture2D spritesheetNinjaBody;
    public Texture2D spritesheetNinjaKatana;
    public Texture2D spritesheetNinjaHead_SkinMask;
    public Texture2D spritesheetNinjaHead_HairMask;

    public Texture2D spritesheetPeasantBase;
    public Texture2D spritesheetPeasantHead;
    public Texture2D spritesheetPeasantBody;
    public Texture2D spritesheetPeasantHead_SkinMask;
    public Texture2D spritesheetPeasantHead_HairMask;

    public Texture2D spritesheetHand;
    public Texture2D spritesheetFoot;

    public Texture2D defaultCustomNinja;

    public Material m_SpritesBushNormal;
    public Material m_SpritesBushYellow;

    private void Awake() {
        i = this;
    }

    /// <summary>
    /// Try to find the default color tint for a sprite (Inspector Setting)
    /// </summary>
    public bool TryGetSpriteDefaultColor(Sprite sprite, out Color tint) {
        // Linear scan; when the same sprite appears more than once, the first entry wins.
        foreach(SpriteDefaultColor sdc in spriteDefaultColorArr) {
            if (sdc.sprite == sprite) {
                tint = sdc.tint;
                return true;
            }
        }

        // On a miss the tint is all zeros (transparent black), so callers should check the false
        // return rather than use the tint.
        tint = new Color();
        return false;
    }

    /// <summary>
    /// Returns the sprite of the first entry matching researchType, or null when the array has no
    /// entry for it.
    /// </summary>
    public Sprite GetResearchIcon(NinjaTycoon.Research.Type researchType) {
        foreach(ResearchIcon ri in researchIconArr) {
            if (ri.researchType == researchType) {
                return ri.sprite;
            }
        }
        return null;
    }

    public Sprite GetRandomBushSprite() {
        // Only bushes 3 to 5 are candidates, so s_Bush_1 and s_Bush_2 are never returned here.
        Sprite[] spriteArr = new Sprite[] { s_Bush_3, s_Bush_4, s_Bush_5 };
        // The int overload of Random.Range excludes the max, so rand is 0, 1 or 2.
        int rand = Random.Range(0, spriteArr.Length);
        return spriteArr[rand];
    }
    
    public Sprite[] sa_barMovingSpriteSheet;
}
