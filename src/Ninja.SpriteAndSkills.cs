/*
 * Builds each ninja's 512x512 spritesheet texture and tracks training progress per skill. A
 * NinjaSprite is either Normal, which assembles a sheet from shared atlases using part indices and
 * tints, or Custom, which copies regions of a workshop or fallback texture into the same output
 * layout. Both variants build the texture on the first GetTexture call and cache it in the texture
 * field. Sprites and skills serialize to delimited strings, and their loaders read the fields back
 * in the same order. Skill holds basic, equip and specialty levels and raises change events on
 * training, while the Ninja members at the end either delegate to the Skill of a given type or
 * combine all skills into one weighted level.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;


/*
 * Ninja Class
 * */
public static partial class NinjaTycoon {
    public partial class Ninja {

        private static readonly ResourceAmount NINJA_COST = new ResourceAmount { resourceType = Resource.Type.Gold, amount = 50 };
        private static readonly ResourceAmount NINJA_COST_INCREASE = new ResourceAmount { resourceType = Resource.Type.Gold, amount = 50 };



        private static float thumbnailPositionZ = 0;


        /// <summary>
        /// Event payload carrying one building object info.
        /// </summary>
        public class OnRecruitNinjaEventArgs : EventArgs {
            public V_ObjectInfo_NinjaTycoon_Building ninjaHouse;
        }


        /// <summary>
        /// Base sprite holding the cached texture and the katanaIndex field. Its Save returns "-1",
        /// which Load treats as a request for a fresh random Normal sprite, so a plain base
        /// instance never round-trips as itself.
        /// </summary>
        public class NinjaSprite {

            public Texture2D texture;
            /// <summary>
            /// Only Normal reads this to choose a katana cell; Custom copies its katana from its
            /// source sheet instead.
            /// </summary>
            public int katanaIndex;

            public NinjaSprite() {
            }

            private enum Type {
                Normal,
                Custom
            }

            private enum BodyPart {
                Head_Down,
                Head_Right,
                Head_Up,

                Body_Down,
                Body_Right,
                Body_Up,

                Katana,
            }

            public virtual string Save() {
                return "-1";
            }

            /// <summary>
            /// A null, empty or "-1" save gives a new random Normal, so no appearance is kept for
            /// it. Otherwise field 0 picks the variant, and an unrecognized type value falls to the
            /// default branch and loads as Normal. Each variant's CreateLoad then parses the same
            /// string again for its own fields.
            /// </summary>
            public static NinjaSprite Load(string save) {
                if(save == null || save == string.Empty || save == "-1") {
                    return Normal.CreateRandom();
                }

                string[] json = MyUtils.LoadStringWithEndpoints(save, "NINJASPRITE");
                Type type = MyUtils.GetEnumFromStringInt<Type>(json[0]);
                switch (type) {
                default:
                case Type.Normal: return Normal.CreateLoad(save);
                case Type.Custom: return Custom.CreateLoad(save);
                }
            }

            public virtual Texture2D GetTexture() {
                return texture;
            }
            public virtual bool IsCustom() {
                return false;
            }



            public class Normal : NinjaSprite {

                public int headIndex;
                public int bodyIndex;
                /// <summary>
                /// hairColor and skinColor are palette indices passed to the GameState color
                /// lookups, not colors themselves.
                /// </summary>
                public int hairColor;
                public int skinColor;
                public bool hasGloves;

                public Normal() : base() {
                }

                /// <summary>
                /// Integer Random.Range excludes its upper bound, so head and body indices are 0 to
                /// 15 and katanaIndex is 0 to 4. These indices feed GetDefaultColorArr, so they
                /// must stay inside the atlas grids.
                /// </summary>
                public static Normal CreateRandom() {
                    return new Normal {
                        headIndex = UnityEngine.Random.Range(0, 16),
                        bodyIndex = UnityEngine.Random.Range(0, 16),
                        hairColor = GameSettings.GetRandomIndex_HairColor(),
                        skinColor = GameSettings.GetRandomIndex_SkinColor(),
                        hasGloves = MyUtils.TestChance(30, 100),
                        katanaIndex = UnityEngine.Random.Range(0, 5)
                    };
                }

                private enum TextureType {
                    Normal,
                    SkinMask,
                    HairMask
                }

                /// <summary>
                /// Only heads have skin and hair masks. For body and katana parts the textureType
                /// is ignored and the plain atlas is returned, and an unknown part falls to the
                /// head atlases.
                /// </summary>
                private Texture2D GetTexture(TextureType textureType, BodyPart bodyPart) {
                    switch(bodyPart) {
                    default:
                    case BodyPart.Head_Down:
                    case BodyPart.Head_Right:
                    case BodyPart.Head_Up:
                        switch(textureType) {
                        default:
                        case TextureType.Normal:
                            return NinjaTycoonInspectorContainer.i.spritesheetNinjaHead;
                        case TextureType.SkinMask:
                            return NinjaTycoonInspectorContainer.i.spritesheetNinjaHead_SkinMask;
                        case TextureType.HairMask:
                            return NinjaTycoonInspectorContainer.i.spritesheetNinjaHead_HairMask;
                        }
                    case BodyPart.Body_Down:
                    case BodyPart.Body_Right:
                    case BodyPart.Body_Up:
                        return NinjaTycoonInspectorContainer.i.spritesheetNinjaBody;
                    case BodyPart.Katana:
                        return NinjaTycoonInspectorContainer.i.spritesheetNinjaKatana;
                    }
                }

                /// <summary>
                /// Each atlas stacks eight variants per column group: index / 8 picks a group of
                /// three columns (down, right, up) and index % 8 picks the row. For example,
                /// headIndex 10 with Head_Right gives column 1*3+1 = 4 and row 2, which reads
                /// GetPixels(512, 256, 128, 128). Katana cells are 64 wide and 256 tall in a single
                /// row, so katanaIndex 3 reads GetPixels(192, 0, 64, 256).
                /// </summary>
                private Color[] GetDefaultColorArr(TextureType textureType, BodyPart bodyPart, int index) {
                    Texture2D tex = GetTexture(textureType, bodyPart);
                    Color[] result;
                    switch (bodyPart) {
                    default:
                    case BodyPart.Head_Down: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 0, index % 8, 128); break;
                    case BodyPart.Head_Right: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 1, index % 8, 128); break;
                    case BodyPart.Head_Up: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 2, index % 8, 128); break;
                    case BodyPart.Body_Down: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 0, index % 8, 128); break;
                    case BodyPart.Body_Right: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 1, index % 8, 128); break;
                    case BodyPart.Body_Up: result =   GetColorArr(tex, (Mathf.FloorToInt((float)index / 8)) * 3 + 2, index % 8, 128); break;
                    // Returns directly because katana cells use a different size from the
                    // 128-pixel body-part squares.
                    case BodyPart.Katana: return GetColorArr(tex, index, 0, 64, 256);
                    }
                    return result;

                }

                private Color[] GetColorArr(Texture2D tex, int col, int row, int squareSize) {
                    return GetColorArr(tex, col, row, squareSize, squareSize);
                }

                /// <summary>
                /// Converts cell coordinates to pixels. Texture2D.GetPixels counts y from the
                /// bottom, so row 0 is the bottom row of the atlas, and the source texture must be
                /// readable.
                /// </summary>
                private Color[] GetColorArr(Texture2D tex, int col, int row, int colSize, int rowSize) {
                    return tex.GetPixels(colSize * col, rowSize * row, colSize, rowSize);
                }

                /// <summary>
                /// The sheet is built once and cached in texture, and later calls return that same
                /// object. A changed headIndex or color is therefore not reflected unless texture
                /// is set back to null.
                /// </summary>
                public override Texture2D GetTexture() {
                    if(texture != null) {
                        return texture;
                    }
                    
                    Color[] headDown = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Down, headIndex);
                    Color[] headRight = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Right, headIndex);
                    Color[] headUp = GetDefaultColorArr(TextureType.Normal, BodyPart.Head_Up, headIndex);
                    Color[] hand = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetHand, 0, 0, 64);
                    Color[] foot = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetFoot, 0, 0, 64);
                    

                    // The skin tint is applied to all three head views first and the hair tint
                    // second, each limited to the mask cut from the same atlas cell. The mask
                    // atlases must therefore share the head atlas's cell layout.
                    MyUtils.TintColorArrayInsideMask(headDown, GameState.GetSkinColor(skinColor), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Down, headIndex));
                    MyUtils.TintColorArrayInsideMask(headRight, GameState.GetSkinColor(skinColor), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Right, headIndex));
                    MyUtils.TintColorArrayInsideMask(headUp, GameState.GetSkinColor(skinColor), GetDefaultColorArr(TextureType.SkinMask, BodyPart.Head_Up, headIndex));
                    MyUtils.TintColorArrayInsideMask(headDown, GameState.GetHairColor(hairColor), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Down, headIndex));
                    MyUtils.TintColorArrayInsideMask(headRight, GameState.GetHairColor(hairColor), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Right, headIndex));
                    MyUtils.TintColorArrayInsideMask(headUp, GameState.GetHairColor(hairColor), GetDefaultColorArr(TextureType.HairMask, BodyPart.Head_Up, headIndex));


                    Color[] bodyDown = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Down, bodyIndex);
                    Color[] bodyRight = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Right, bodyIndex);
                    Color[] bodyUp = GetDefaultColorArr(TextureType.Normal, BodyPart.Body_Up, bodyIndex);

                    // The hand is tinted with the skin color, or with a fixed color string when
                    // hasGloves is set; the foot is copied untinted.
                    Color skinColorColor = GameState.GetSkinColor(skinColor);
                    if (hasGloves) {
                        skinColorColor = MyUtils.GetColorFromString("52565b");
                    }
                    MyUtils.TintColorArray(hand, skinColorColor);


                    Color[] katana = GetDefaultColorArr(TextureType.Normal, BodyPart.Katana, katanaIndex);

                    // The sheet starts as a full copy of the base sheet, and parts are then pasted
                    // into fixed slots. Head views go in the top 128-pixel row (y 384) at x 0, 128
                    // and 256, and bodies in the row below (y 256). The katana goes in as a 64x256
                    // strip at x 320 from the bottom, and the hand and foot fill the top-right
                    // 64-pixel squares. Custom.GetTexture writes the same slots, so sheets from
                    // both variants share one layout.
                    texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);
                    texture.SetPixels(0, 0, 512, 512, NinjaTycoonInspectorContainer.i.spritesheetNinjaBase.GetPixels(0, 0, 512, 512));

                    texture.SetPixels(0 + 0 * 128, 512 - 128 * 1, 128, 128, headDown);
                    texture.SetPixels(0 + 1 * 128, 512 - 128 * 1, 128, 128, headRight);
                    texture.SetPixels(0 + 2 * 128, 512 - 128 * 1, 128, 128, headUp);
                    texture.SetPixels(0 + 0 * 128, 512 - 128 * 2, 128, 128, bodyDown);
                    texture.SetPixels(0 + 1 * 128, 512 - 128 * 2, 128, 128, bodyRight);
                    texture.SetPixels(0 + 2 * 128, 512 - 128 * 2, 128, 128, bodyUp);
                    texture.SetPixels(320, 0, 64, 256, katana);
                    texture.SetPixels(384, 448, 64, 64, hand);
                    texture.SetPixels(448, 448, 64, 64, foot);


                    // Apply uploads the SetPixels edits to the GPU; without it the pasted parts
                    // would not appear when rendered.
                    texture.Apply();

                    // Integer Range excludes 9999, so names run from Spritesheet_1000 to
                    // Spritesheet_9998, and two sheets can share a name.
                    int num = UnityEngine.Random.Range(1000, 9999);
                    texture.name = $"Spritesheet_{num}";
                    // Compress(false) uses the lower-quality, faster compression mode to cut
                    // memory use.
                    if (Options.LowMemoryMode) {
                        texture.Compress(false);
                    }

                    return texture;
                }

                /// <summary>
                /// The field order here is the contract read by Load (index 0) and Load_Single
                /// (indices 1 to 6), so reordering or inserting fields breaks existing saves.
                /// Gloves are stored as "1" or "0".
                /// </summary>
                public override string Save() {
                    string[] saveArr = new string[] {
                        MyUtils.SaveEnumAsStringInt(Type.Normal),
                        headIndex + "",
                        bodyIndex + "",
                        hairColor + "",
                        skinColor + "",
                        katanaIndex + "",
                        hasGloves ? 1 + "" : 0 + ""
                    };
                    return MyUtils.SaveStringWithEndpoints(saveArr, "NINJASPRITE");
                }

                public static Normal CreateLoad(string save)  {
                    Normal result = new Normal();
                    result.Load_Single(save);
                    return result;
                }

                /// <summary>
                /// Parses the whole string again. A missing or non-integer field throws, and any
                /// gloves value other than "1" loads as false.
                /// </summary>
                private void Load_Single(string save) {
                    string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJASPRITE");
                    headIndex = int.Parse(content[1]);
                    bodyIndex = int.Parse(content[2]);
                    hairColor = int.Parse(content[3]);
                    skinColor = int.Parse(content[4]);
                    katanaIndex = int.Parse(content[5]);
                    hasGloves = content[6] == "1";
                }
            }



            /// <summary>
            /// Sprite whose parts are copied from a supplied texture. Only customSpriteName is
            /// saved, so after loading the source texture is found again by name.
            /// </summary>
            public class Custom : NinjaSprite {
                public string customSpriteName;
                private Texture2D baseTexture;

                public Custom() : base() {
                }

                /// <summary>
                /// Passing baseTexture here skips the workshop lookup in GetBaseTexture. It is not
                /// saved, so a loaded copy resolves its texture by name instead.
                /// </summary>
                public static Custom Create(string customSpriteName, Texture2D baseTexture) {
                    return new Custom {
                        customSpriteName = customSpriteName,
                        baseTexture = baseTexture
                    };
                }
                public override bool IsCustom() {
                    return true;
                }

                /// <summary>
                /// Resolves the source sheet by name from the workshop on first use, falling back
                /// to the default custom sprite when the lookup returns null. Whichever texture it
                /// gets is cached, so a workshop item that appears later is not picked up by this
                /// instance.
                /// </summary>
                private Texture2D GetBaseTexture() {
                    if (baseTexture != null) {
                        return baseTexture;
                    }

                    Workshop_Ninja workshop_Ninja = Workshop.GetWorkshopNinja(customSpriteName);
                    if (workshop_Ninja != null) {
                        baseTexture = workshop_Ninja.texture;
                    } else {
                        baseTexture = NinjaTycoonInspectorContainer.i.defaultCustomNinja;
                    }

                    return baseTexture;

                }

                private Color[] GetColorArr(Texture2D tex, int col, int row, int colSize, int rowSize) {
                    return tex.GetPixels(colSize * col, rowSize * row, colSize, rowSize);
                }

                public override Texture2D GetTexture() {
                    if (texture != null) {
                        return texture;
                    }

                    // The source layout differs from the output: bodies sit in the bottom
                    // 128-pixel row, heads in the row above, foot and hand are stacked at x 384,
                    // and the katana strip is at x 448. These reads are remapped into the same
                    // slots Normal.GetTexture uses. The source must be readable and at least 512
                    // wide and 256 tall.
                    Texture2D ninjaSpritesheet = GetBaseTexture();


                    Color[] headDown = ninjaSpritesheet.GetPixels(0, 128, 128, 128);
                    Color[] headRight = ninjaSpritesheet.GetPixels(128, 128, 128, 128);
                    Color[] headUp = ninjaSpritesheet.GetPixels(256, 128, 128, 128);


                    Color[] hand = ninjaSpritesheet.GetPixels(384, 192, 64, 64);
                    Color[] foot = ninjaSpritesheet.GetPixels(384, 128, 64, 64);

                    Color[] bodyDown = ninjaSpritesheet.GetPixels(0, 0, 128, 128);
                    Color[] bodyRight = ninjaSpritesheet.GetPixels(128, 0, 128, 128);
                    Color[] bodyUp = ninjaSpritesheet.GetPixels(256, 0, 128, 128);


                    Color[] katana = ninjaSpritesheet.GetPixels(448, 0, 64, 256);



                    texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);
                    texture.SetPixels(0, 0, 512, 512, NinjaTycoonInspectorContainer.i.spritesheetNinjaBase.GetPixels(0, 0, 512, 512));

                    texture.SetPixels(0 + 0 * 128, 512 - 128 * 1, 128, 128, headDown);
                    texture.SetPixels(0 + 1 * 128, 512 - 128 * 1, 128, 128, headRight);
                    texture.SetPixels(0 + 2 * 128, 512 - 128 * 1, 128, 128, headUp);
                    texture.SetPixels(0 + 0 * 128, 512 - 128 * 2, 128, 128, bodyDown);
                    texture.SetPixels(0 + 1 * 128, 512 - 128 * 2, 128, 128, bodyRight);
                    texture.SetPixels(0 + 2 * 128, 512 - 128 * 2, 128, 128, bodyUp);
                    texture.SetPixels(320, 0, 64, 256, katana);
                    texture.SetPixels(384, 448, 64, 64, hand);
                    texture.SetPixels(448, 448, 64, 64, foot);


                    texture.Apply();

                    int num = UnityEngine.Random.Range(1000, 9999);
                    texture.name = $"Spritesheet_{num}";
                    if (Options.LowMemoryMode) {
                        texture.Compress(false);
                    }

                    return texture;
                }

                /// <summary>
                /// Saves the type, the name and a trailing "0" that Load_Single does not read.
                /// </summary>
                public override string Save() {
                    string[] saveArr = new string[] {
                        MyUtils.SaveEnumAsStringInt(Type.Custom),
                        customSpriteName,
                        "0"
                    };
                    return MyUtils.SaveStringWithEndpoints(saveArr, "NINJASPRITE");
                }

                public static Custom CreateLoad(string save) {
                    Custom result = new Custom();
                    result.Load_Single(save);
                    return result;
                }

                /// <summary>
                /// Only content[1] is read, and baseTexture stays null until GetTexture resolves it
                /// by name.
                /// </summary>
                private void Load_Single(string save) {
                    string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJASPRITE");
                    customSpriteName = content[1];
                }
            }

        }




        /// <summary>
        /// Event payload carrying one float progress value.
        /// </summary>
        public class OnProgressEventArgs : EventArgs {
            public float progress;
        }



        public partial class Skill {

            /// <summary>
            /// Raised only when TickTraining actually adds a level, and always before
            /// OnAnyLevelChanged.
            /// </summary>
            public event EventHandler OnTickExperience;

            /// <summary>
            /// Caps for the three progress tracks. The ratio getters divide by them, and
            /// GetRatioTotal divides by their sum, 200.
            /// </summary>
            public const int EXPERIENCE_MAX_NORMAL = 70;
            public const int EXPERIENCE_MAX_SPECIALTY = 70;
            public const int EXPERIENCE_MAX_EQUIP = 60;

            /// <summary>
            /// Back reference to the owning ninja; Save_Single dereferences it to write its id.
            /// </summary>
            public Ninja ninja;

            public Skill.Type type;

            public bool hasSpecialty;

            public int level;
            public int levelEquip;
            public int levelSpecialty;

            public Equip equip;


            public Skill() {
            }


            /// <summary>
            /// Parses the scalar fields at once but leaves ninja and equip null. It registers a
            /// closure on LoadLinkReferences that resolves both by saved id later, so the objects
            /// they point to can be loaded first. Until that event runs, any code reading ninja or
            /// equip sees null. The field indices match Save_Single.
            /// </summary>
            private Skill(string save) {
                string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJASINGLE");
                ninja = null;
                type = MyUtils.GetEnumFromStringInt<Skill.Type>(content[1]);
                hasSpecialty = (content[2] == "1");
                level = int.Parse(content[3]);
                levelEquip = int.Parse(content[4]);
                levelSpecialty = int.Parse(content[5]);
                equip = null;
                NinjaTycoon.LoadLinkReferences += () => {
                    ninja = Ninja.LoadId(int.Parse(content[0]));
                    equip = Equip.LoadId(int.Parse(content[6]));
                };
            }




            /// <summary>
            /// Unknown types fall to the Stealth color, the same default GetLocalizationString
            /// uses.
            /// </summary>
            public static Color GetColor(Skill.Type type) {
                switch (type) {
                default:
                case Skill.Type.Stealth: return MyUtils.GetColorFromString("7A8D9FFF");
                case Skill.Type.Attack: return MyUtils.GetColorFromString("D44949FF");
                case Skill.Type.Support: return MyUtils.GetColorFromString("67A35FFF");
                case Skill.Type.Agility: return MyUtils.GetColorFromString("226EC7FF");
                }
            }

            public static string GetLocalizationString(Skill.Type type) {
                switch (type) {
                default:
                case Skill.Type.Stealth: return Localization.GetString(Localization.Key.SkillStealth);
                case Skill.Type.Attack: return Localization.GetString(Localization.Key.SkillAttack);
                case Skill.Type.Support: return Localization.GetString(Localization.Key.SkillSupport);
                case Skill.Type.Agility: return Localization.GetString(Localization.Key.SkillAgility);
                }
            }

            /// <summary>
            /// The bar starts empty (ratio 0f), with a fixed background color and the skill's color
            /// as the fill.
            /// </summary>
            public static UI_Bar BuildUIBar(Skill.Type type, Transform parent, Vector2 anchoredPosition, Vector2 size) {
                return new UI_Bar(parent, anchoredPosition, size, MyUtils.GetColorFromString("3C3C3CFF"), GetColor(type), 0f);
            }

            /// <summary>
            /// The highlight is created hidden, and callers toggle its gameObject to show it.
            /// Sliced keeps the sprite border intact at any size.
            /// </summary>
            public static UI_Sprite BuildUIBarHighlight(Transform parent, Vector2 size) {
                UI_Sprite result = new UI_Sprite(parent, SpriteHolder.instance.s_TriangleSides, Vector2.zero, size, Color.white);
                result.image.type = UnityEngine.UI.Image.Type.Sliced;
                result.gameObject.SetActive(false);
                return result;
            }


            public UI_Bar BuildUIBar(Transform parent, Vector2 anchoredPosition, Vector2 size) {
                return BuildUIBar(type, parent, anchoredPosition, size);
            }

            /// <summary>
            /// Splits one area into three bars: normal across the top 60 percent, and equip and
            /// specialization side by side in the bottom 40 percent. Each size is reduced by 0.5 to
            /// leave gaps. For example, size (100, 20) gives a normal bar of 100x11.5 at y+4.25 and
            /// an equip bar of 49.5x7.5 at y-6.25. The specialization bar has the same size at
            /// x+50.5, leaving 1 unit between the rows and between the two lower bars.
            /// </summary>
            public static UIBarFull BuildUIBarFull(Skill.Type type, Transform parent, Vector2 anchoredPosition, Vector2 size,
                float ratioNormal = 0,
                float ratioEquip = 0,
                float ratioSpecialization = 0) {

                Vector2 sizeNormal = new Vector2(size.x, size.y * 0.6f - 0.5f);
                Vector2 anchoredPositionNormal = new Vector2(anchoredPosition.x, anchoredPosition.y + size.y / 2f - sizeNormal.y / 2f);

                Vector2 sizeEquip = new Vector2(size.x / 2f - 0.5f, size.y * 0.4f - 0.5f);
                Vector2 anchoredPositionEquip = new Vector2(anchoredPosition.x, anchoredPosition.y - size.y / 2f + sizeEquip.y / 2f);

                Vector2 sizeSpecialization = new Vector2(size.x / 2f - 0.5f, size.y * 0.4f - 0.5f);
                Vector2 anchoredPositionSpecialization = new Vector2(anchoredPosition.x + sizeEquip.x + 1f, anchoredPosition.y - size.y / 2f + sizeSpecialization.y / 2f);

                UIBarFull skillBarFull = new UIBarFull {
                    normal = new UI_Bar(parent, anchoredPositionNormal, sizeNormal, MyUtils.GetColorFromString("3C3C3CFF"), GetColor(type), ratioNormal),
                    equip = new UI_Bar(parent, anchoredPositionEquip, sizeEquip, MyUtils.GetColorFromString("3C3C3CFF"), GetColor(type), ratioEquip),
                    specialization = new UI_Bar(parent, anchoredPositionSpecialization, sizeSpecialization, MyUtils.GetColorFromString("3C3C3CFF"), GetColor(type), ratioSpecialization)
                };


                // Each highlight is parented to its own bar, centered at zero, sized to match that
                // bar and starts hidden.
                UI_Sprite skill_ninja_Highlight = new UI_Sprite(skillBarFull.normal.gameObject.transform, SpriteHolder.instance.s_TriangleSides, Vector2.zero, sizeNormal, Color.white);
                skill_ninja_Highlight.image.type = UnityEngine.UI.Image.Type.Sliced;
                skill_ninja_Highlight.gameObject.SetActive(false);
                skillBarFull.normalHighlight = skill_ninja_Highlight;

                UI_Sprite skill_equip_Highlight = new UI_Sprite(skillBarFull.equip.gameObject.transform, SpriteHolder.instance.s_TriangleSides, Vector2.zero, sizeEquip, Color.white);
                skill_equip_Highlight.image.type = UnityEngine.UI.Image.Type.Sliced;
                skill_equip_Highlight.gameObject.SetActive(false);
                skillBarFull.equipHighlight = skill_equip_Highlight;

                UI_Sprite skill_specialization_Highlight = new UI_Sprite(skillBarFull.specialization.gameObject.transform, SpriteHolder.instance.s_TriangleSides, Vector2.zero, sizeSpecialization, Color.white);
                skill_specialization_Highlight.image.type = UnityEngine.UI.Image.Type.Sliced;
                skill_specialization_Highlight.gameObject.SetActive(false);
                skillBarFull.specializationHighlight = skill_specialization_Highlight;

                return skillBarFull;
            }





            public static string Save_Single_Static(Skill single) {
                return single.Save_Single();
            }



            /// <summary>
            /// Writes seven fields in the order the private constructor reads them: ninja id, type,
            /// specialty flag, the three levels, and equip id. Both ninja and equip are
            /// dereferenced here.
            /// </summary>
            public string Save_Single() {
                string[] saveArray = new string[7];
                saveArray[0] = ninja.SaveId() + "";
                saveArray[1] = MyUtils.SaveEnumAsStringInt<Skill.Type>(type);
                saveArray[2] = hasSpecialty ? "1" : "0";
                saveArray[3] = level + "";
                saveArray[4] = levelEquip + "";
                saveArray[5] = levelSpecialty + "";
                saveArray[6] = equip.SaveId() + "";
                return MyUtils.SaveStringWithEndpoints(saveArray, "NINJASINGLE");
            }


            public static Skill Load_Single(string save) {
                return new Skill(save);
            }



            /// <summary>
            /// Basic training adds one level up to 70. Spec training marks the skill as having a
            /// specialty and adds one specialty level up to 70. Any other trainer type counts as
            /// Basic. At the cap nothing changes and no event fires. Spec training is not gated
            /// here by the basic level; CanSpecialize exposes that condition.
            /// </summary>
            public void TickTraining(SkillTrainer.Type trainType) {
                switch (trainType)
                {
                default:
                case SkillTrainer.Type.Basic:
                    if (level < EXPERIENCE_MAX_NORMAL) {
                        level++;
                        OnTickExperience?.Invoke(this, EventArgs.Empty);
                        OnAnyLevelChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                case SkillTrainer.Type.Spec:
                    if (levelSpecialty < EXPERIENCE_MAX_SPECIALTY) {
                        hasSpecialty = true;
                        levelSpecialty++;
                        OnTickExperience?.Invoke(this, EventArgs.Empty);
                        OnAnyLevelChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
                }
            }

            /// <summary>
            /// Sets the basic level straight to the cap without raising OnTickExperience or
            /// OnAnyLevelChanged.
            /// </summary>
            public void ForceMaxLevel() {
                level = EXPERIENCE_MAX_NORMAL;
            }

            /// <summary>
            /// Clamps only the upper end, so level 65 plus 10 gives 70. No skill event is raised
            /// here; the Ninja wrapper raises OnMissionSkillBonus instead.
            /// </summary>
            public void ForceAddLevel(int amount) {
                level += amount;
                if(level > EXPERIENCE_MAX_NORMAL) {
                    level = EXPERIENCE_MAX_NORMAL;
                }
            }

            /// <summary>
            /// Clears specialty progress and notifies OnAnyLevelChanged; hasSpecialty keeps its
            /// current value.
            /// </summary>
            public void ResetSpecialization() {
                levelSpecialty = 0;
                OnAnyLevelChanged?.Invoke(this, EventArgs.Empty);
            }


            /// <summary>
            /// Uses &gt;= so that levels pushed past a cap still count as maxed. Unknown trainer
            /// types count as Basic.
            /// </summary>
            public bool IsSkillTrainingMaxed(SkillTrainer.Type trainType) {
                switch (trainType)
                {
                default:
                case SkillTrainer.Type.Basic: return level >= EXPERIENCE_MAX_NORMAL;
                case SkillTrainer.Type.Spec: return levelSpecialty >= EXPERIENCE_MAX_SPECIALTY;
                }
            }

            public bool CanTrain(SkillTrainer.Type trainType) {
                return !IsSkillTrainingMaxed(trainType);
            }

            /// <summary>
            /// A skill can specialize only once its basic level reaches the cap.
            /// </summary>
            public bool CanSpecialize() {
                return IsSkillTrainingMaxed(SkillTrainer.Type.Basic);
            }

            public bool IsSpecialized() {
                return IsSkillTrainingMaxed(SkillTrainer.Type.Spec);
            }




            public event EventHandler OnAnyLevelChanged;

            /// <summary>
            /// Each ratio is progress over its own cap: level 35 gives 0.5, and levelEquip 30 gives
            /// 0.5 of 60.
            /// </summary>
            public float GetRatio() {
                return (level * 1f) / EXPERIENCE_MAX_NORMAL;
            }

            public float GetRatioEquip() {
                return (levelEquip * 1f) / EXPERIENCE_MAX_EQUIP;
            }
            public float GetRatioSpecialization() {
                return (levelSpecialty * 1f) / EXPERIENCE_MAX_SPECIALTY;
            }

            /// <summary>
            /// Sums all three tracks over 200, so 70 + 30 + 0 = 100 gives 0.5.
            /// </summary>
            public float GetRatioTotal() {
                return ((level + levelEquip + levelSpecialty) * 1f) / (EXPERIENCE_MAX_NORMAL + EXPERIENCE_MAX_EQUIP + EXPERIENCE_MAX_SPECIALTY);
            }

            public int GetTotalLevel() {
                return level + levelEquip + levelSpecialty;
            }

            /// <summary>
            /// ClearNinja is called on the current equip first, so this.equip must already be set.
            /// levelEquip is derived from the new equip's skill level times 60, rounded (0.5 gives
            /// 30), so it is overwritten on every change rather than trained.
            /// </summary>
            public void SetEquip(Equip equip) {
                this.equip.ClearNinja();
                this.equip = equip;
                this.equip.SetNinja(ninja);
                levelEquip = Mathf.RoundToInt(equip.GetSkillLevel() * EXPERIENCE_MAX_EQUIP);
                OnAnyLevelChanged?.Invoke(this, EventArgs.Empty);
            }



        }


        /// <summary>
        /// Passes the array to ShuffleArray before scanning, then gives amount to the first skill
        /// in the resulting order whose basic level is below the cap. When every skill is maxed it
        /// returns false with skillType set to Stealth, since an out parameter must be assigned,
        /// and callers should ignore that value.
        /// </summary>
        public bool TryForceAddLevelRandomSkill(int amount, out Ninja.Skill.Type skillType) {
            Skill[] skillArr = GetSkillArr();
            MyUtils.ShuffleArray(skillArr, 10);

            for(int i = 0; i < skillArr.Length; i++) {
                if (!skillArr[i].IsSkillTrainingMaxed(SkillTrainer.Type.Basic)) {
                    skillType = skillArr[i].type;
                    skillArr[i].ForceAddLevel(amount);
                    OnMissionSkillBonus?.Invoke(this, EventArgs.Empty);
                    return true;
                }
            }
            skillType = Ninja.Skill.Type.Stealth;
            return false;
        }

        public bool CanTrain(Ninja.Skill.Type skillType, SkillTrainer.Type trainType) {
            return GetSkill(skillType).CanTrain(trainType);
        }

        public bool CanSpecialize(Ninja.Skill.Type skillType) {
            return GetSkill(skillType).CanSpecialize();
        }

        public bool IsSpecialized() {
            foreach(Skill skill in GetSkillArr()) {
                if (skill.IsSpecialized()) { 
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first specialized skill in GetSkillArr order, or Stealth when none is
        /// specialized. Stealth is also a real result, so check IsSpecialized first to tell the two
        /// cases apart.
        /// </summary>
        public Ninja.Skill.Type GetSpecialization() {
            foreach (Skill skill in GetSkillArr()) {
                if (skill.IsSpecialized()) {
                    return skill.type;
                }
            }
            return Ninja.Skill.Type.Stealth;
        }

        public bool IsSpecialized(Ninja.Skill.Type skillType) {
            return GetSkill(skillType).IsSpecialized();
        }


        /// <summary>
        /// OnSkillTrainingIncrease fires even when the skill is capped and TickTraining changed
        /// nothing.
        /// </summary>
        public void SkillTrainingIncrease(SkillTrainer.Type trainType, Ninja.Skill.Type skillType) {    // Add Exp to skill
            GetSkill(skillType).TickTraining(trainType);
            OnSkillTrainingIncrease?.Invoke(this, EventArgs.Empty);
        }

        public bool IsSkillTrainingMaxed(SkillTrainer.Type trainType, Ninja.Skill.Type skillType) {
            return GetSkill(skillType).IsSkillTrainingMaxed(trainType);
        }
        

        /// <summary>
        /// Skill.SetEquip raises its own OnAnyLevelChanged before this ninja-level OnEquipChange
        /// fires.
        /// </summary>
        public void SetEquip(Ninja.Skill.Type skillType, Equip equip) {
            GetSkill(skillType).SetEquip(equip);
            OnEquipChange?.Invoke(this, EventArgs.Empty);
        }

        public Equip GetEquip(Ninja.Skill.Type skillType) {
            return GetSkill(skillType).GetEquip();
        }

        /// <summary>
        /// Basic and equip ratios are averaged over all skills, but specialization ratios are
        /// summed. The three are then weighted 1, 0.8 and 0.5 and divided by 2.3. For example,
        /// every skill at 70 with no equip or specialty gives 1 / 2.3 ≈ 0.435. One fully
        /// specialized skill adds 0.5 / 2.3 ≈ 0.217, for about 0.652. An empty skill array divides
        /// zero by zero and gives NaN.
        /// </summary>
        public float GetLevelNumber() {   // Level is skills average
            float total = 0;
            float totalEquip = 0;
            float totalSpecialization = 0;

            Skill[] skillArr = GetSkillArr();
            foreach (Skill skill in skillArr) {
                total += skill.GetRatio();
                totalEquip += skill.GetRatioEquip();
                totalSpecialization += skill.GetRatioSpecialization();
            }

            total /= skillArr.Length;
            totalEquip /= skillArr.Length;

            // LEVEL RATIO for each
            float normalRatio = 1f;
            float equipRatio = 0.8f;
            float specializationRatio = 0.5f;
            float fullRatio = normalRatio + equipRatio + specializationRatio;

            return (total * normalRatio + totalEquip * equipRatio + totalSpecialization * specializationRatio) / fullRatio;
        }

        /// <summary>
        /// Scales the weighted level by 100 and rounds, so 0.435 gives 43 and 0.652 gives 65.
        /// </summary>
        public int GetLevelNumber100() {
            return Mathf.RoundToInt(GetLevelNumber() * 100);
        }

    }

}
