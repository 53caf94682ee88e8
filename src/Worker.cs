/*
 * Builds a worker's spritesheet texture on first request and caches it in texture. It pastes
 * randomly chosen, skin- and hair-tinted head and body parts, plus hand and foot parts, over a
 * shared base sheet. Activity saves and loads what a worker is doing. Every non-empty saved
 * activity is rebuilt as a Building, whose building reference is relinked when LoadLinkReferences
 * is raised.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon
{

    public partial class Worker
    {
        public partial class WorkerSprite
        {
            /// <summary>
            /// Six part views fetched through GetDefaultColorArr; head and body each come in down,
            /// right and up facings that share one variant index.
            /// </summary>
            private enum BodyPart
            {
                Head_Down,
                Head_Right,
                Head_Up,
                Body_Down,
                Body_Right,
                Body_Up,
            }

            private enum TextureType
            {
                Normal,
                SkinMask,
                HairMask,
            }

            /// <summary>
            /// Random choices happen only on the first call; later calls return the cached texture,
            /// so a worker keeps the same look.
            /// </summary>
            public Texture2D GetTexture()
            {
                if(texture != null)
                {
                    return texture;
                } else
                {
                    // The int Range excludes the max, so head variants are 0 to 2 and body
                    // variants 0 to 3.
                    int headIndex = UnityEngine.Random.Range(0, 3);

                    Color[] headDownColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Down, headIndex);
                    Color[] headRightColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Right, headIndex);
                    Color[] headUpColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Up, headIndex);

                    int skinIndex = GameSettings.GetRandomIndex_SkinColor();
                    // Skin is tinted before hair on the same arrays, each limited to its own mask
                    // from the same head variant.
                    MyUtils.TintColorArrayInsideMask(headDownColorArr, GameState.GetSkinColor(skinIndex), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Down, headIndex));
                    MyUtils.TintColorArrayInsideMask(headRightColorArr, GameState.GetSkinColor(skinIndex), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Right, headIndex));
                    MyUtils.TintColorArrayInsideMask(headUpColorArr, GameState.GetSkinColor(skinIndex), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Up, headIndex));

                    int hairIndex = GameSettings.GetRandomIndex_HairColor();
                    MyUtils.TintColorArrayInsideMask(headDownColorArr, GameState.GetHairColor(hairIndex), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Down, headIndex));
                    MyUtils.TintColorArrayInsideMask(headRightColorArr, GameState.GetHairColor(hairIndex), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Right, headIndex));
                    MyUtils.TintColorArrayInsideMask(headUpColorArr, GameState.GetHairColor(hairIndex), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Up, headIndex));

                    int bodyIndex = UnityEngine.Random.Range(0, 4);
                    Color[] bodyDownColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Down, bodyIndex);
                    Color[] bodyRightColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Right, bodyIndex);
                    Color[] bodyUpColorArr = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Up, bodyIndex);

                    // Hand and foot come from their own sheets as 64-pixel squares; only the hand
                    // is tinted, with the same skin colour as the head.
                    Color[] handColorArr = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetHand, 0, 0, 64);
                    Color[] footColorArr = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetFoot, 0, 0, 64);

                    Color skinColor = GameState.GetSkinColor(skinIndex);
                    MyUtils.TintColorArray(handColorArr, skinColor);

                    // The 512 square sheet uses 128-pixel cells, and SetPixels counts y from the
                    // bottom. Heads go in the top row at y 384 and bodies below at y 256, with
                    // down, right and up at x 0, 128 and 256. The base is pasted first so these
                    // parts overwrite it.
                    texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);

                    // Paste base
                    texture.SetPixels(0, 0, 512, 512, NinjaTycoonInspectorContainer.i.spritesheetPeasantBase.GetPixels(0, 0, 512, 512));
                    // Paste unique colored parts
                    texture.SetPixels(0, 128 * 3, 128, 128, headDownColorArr);
                    texture.SetPixels(128, 128 * 3, 128, 128, headRightColorArr);
                    texture.SetPixels(128 * 2, 128 * 3, 128, 128, headUpColorArr);
                    texture.SetPixels(0, 128 * 2, 128, 128, bodyDownColorArr);
                    texture.SetPixels(128, 128 * 2, 128, 128, bodyRightColorArr);
                    texture.SetPixels(128 * 2, 128 * 2, 128, 128, bodyUpColorArr);
                    // Hand and foot use 64-pixel cells in the top-right corner, at x 384 and 448
                    // and y 448.
                    texture.SetPixels(64 * 6, 64 * 7, 64, 64, handColorArr);
                    texture.SetPixels(64 * 7, 64 * 7, 64, 64, footColorArr);

                    // Apply must come after every SetPixels and before Compress.
                    texture.Apply();

                    // The name is only a random label from 1000 to 9998.
                    int randomNumber = UnityEngine.Random.Range(1000, 9999);
                    texture.name = "Spritesheet_" + randomNumber;

                    if (Options.LowMemoryMode)
                    {
                        // Compress to Low Memory Mode
                        texture.Compress(false);
                    }

                    return texture;
                }
            }
        }

        public class Activity
        {
            public static string Save_Single_Static(Activity single)
            {
                return single.Save_Single();
            }
            public virtual string Save_Single()
            {
                return MyUtils.SaveStringWithEndpoints(new string[] {
                    ""
                }, "WORKERACTIVITY");
            }
            /// <summary>
            /// An empty save means no activity and loads as null. Anything else becomes a Building
            /// whose building stays null until its Load relinks it.
            /// </summary>
            public static Activity Load_Single(string save)
            {
                if (save == "")
                {
                    return null;
                } else
                {
                    Activity activity = new Activity.Building(null);
                    activity.Load(save);
                    return activity;
                }
            }
            protected virtual void Load(string save) {
                string[] content = MyUtils.LoadStringWithEndpoints(save, "WORKERACTIVITY");
            }
            public class Building : Activity
            {
                public V_ObjectInfo_NinjaTycoon_Building building;
                public Building(V_ObjectInfo_NinjaTycoon_Building building) {
                    this.building = building;
                }

                public override string Save_Single()
                {
                    // Stores only the building's save id, which Load reads back as field 0.
                    return MyUtils.SaveStringWithEndpoints(new string[] {
                        "" + building.SaveId()
                    }, "WORKERACTIVITY");
                }

                protected override void Load(string save)
                {
                    string[] content = MyUtils.LoadStringWithEndpoints(save, "WORKERACTIVITY");
                    // The building id is parsed now but looked up only when LoadLinkReferences is
                    // raised, leaving building null until then.
                    NinjaTycoon.LoadLinkReferences += () =>
                    {
                        building = V_ObjectInfo_NinjaTycoon_Building.LoadId(int.Parse(content[0]));
                    };
                }
            }
        }

        public enum State
        {
            Idle,
            Activity,
        }
    }
}
