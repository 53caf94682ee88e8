/*
 * Pairs a weapon catalogue with the item objects built from it. Static switch tables map each Type
 * to its sound, sprite, name, localization key, family, tier and combat numbers; None, Armor and
 * unlisted values fall into default branches, usually with Pistol results. A V_Item holds its
 * type, its durability and a Position, which is either a fixed world point or a V_ItemHolder plus
 * an offset; GrabItem and DropItem switch between the two. Save and Load_Static pass through a
 * JSON SaveObject, and a loaded item always starts on the ground. ShowVisual builds a sprite whose
 * per-frame logic tracks position and durability, and HideVisual destroys it.
 */
using System;
using UnityEngine;
using static MyUtils;
using CodeMonkey.Utils;
using V_AnimationSystem;

namespace BattleRoyaleTycoon {
    // Represents an item in the world, can be dropped or picked up
    public class V_Item
    {
        /// <summary>
        /// Three families, each with three tiers: the plain name is tier 1, and _2 and _3 are tiers
        /// 2 and 3. None and Armor sit outside the families.
        /// </summary>
        public enum Type {
            None,

            Pistol, Pistol_2, Pistol_3,
            Shotgun, Shotgun_2, Shotgun_3,
            Rifle, Rifle_2, Rifle_3,
            Armor,
        }

        /// <summary>
        /// Used as both width and height of the world sprite in ShowVisual.
        /// </summary>
        public const float itemSize = 7f;

        public static void PlaySound(Type type, Vector3 position) {
            switch (type) {
                // The default branch catches the Pistol tiers, None and Armor, so each of them
                // plays the pistol equip sound. Every branch also plays the shared load sound.
                default:
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponEquip_Pistol, position);
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponLoad, position);
                    break;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponEquip_Shotgun, position);
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponLoad, position);
                    break;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponEquip_Rifle, position);
                    Sound_Manager.PlaySound(Sound_Manager.Sound.BR_WeaponLoad, position);
                    break;
            }

        }

        public static Sprite GetItemSprite(Type type) {
            switch (type) {
                // default is stacked on Pistol, so None, Armor and any unlisted value get the
                // tier-1 pistol sprite.
                default:
                case Type.Pistol: return Assets.i.s_Pistol;
                case Type.Pistol_2: return Assets.i.s_Pistol_2;
                case Type.Pistol_3: return Assets.i.s_Pistol_3;
                case Type.Shotgun: return Assets.i.s_Shotgun;
                case Type.Shotgun_2: return Assets.i.s_Shotgun_2;
                case Type.Shotgun_3: return Assets.i.s_Shotgun_3;
                case Type.Rifle: return Assets.i.s_Rifle;
                case Type.Rifle_2: return Assets.i.s_Rifle_2;
                case Type.Rifle_3: return Assets.i.s_Rifle_3;
            }
        }

        public static string GetItemName(Type type) {
            switch (type) {
                default:
                // None, Armor and unlisted values return the enum's own text through "" + type,
                // e.g. "Armor". Tiers 2 and 3 prefix the localized Great or Epic word and a space.
                case Type.None: return "" + type;
                case Type.Pistol: return BRT_Localization.GetString(BRT_Localization.Key.Pistol);
                case Type.Pistol_2: return BRT_Localization.GetString(BRT_Localization.Key.Great) + " " + BRT_Localization.GetString(BRT_Localization.Key.Pistol);
                case Type.Pistol_3: return BRT_Localization.GetString(BRT_Localization.Key.Epic) + " " + BRT_Localization.GetString(BRT_Localization.Key.Pistol);
                
                case Type.Shotgun: return BRT_Localization.GetString(BRT_Localization.Key.Shotgun);
                case Type.Shotgun_2: return BRT_Localization.GetString(BRT_Localization.Key.Great) + " " + BRT_Localization.GetString(BRT_Localization.Key.Shotgun);
                case Type.Shotgun_3: return BRT_Localization.GetString(BRT_Localization.Key.Epic) + " " + BRT_Localization.GetString(BRT_Localization.Key.Shotgun);
                
                case Type.Rifle: return BRT_Localization.GetString(BRT_Localization.Key.Rifle);
                case Type.Rifle_2: return BRT_Localization.GetString(BRT_Localization.Key.Great) + " " + BRT_Localization.GetString(BRT_Localization.Key.Rifle);
                case Type.Rifle_3: return BRT_Localization.GetString(BRT_Localization.Key.Epic) + " " + BRT_Localization.GetString(BRT_Localization.Key.Rifle);
            }
        }

        /// <summary>
        /// True for the nine family members only; None and Armor are false.
        /// </summary>
        public static bool IsWeapon(Type type) {
            switch (type) {
                default: return false;
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3:

                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:

                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    return true;
            }
        }

        /// <summary>
        /// Collapses a tier to its tier-1 family member, e.g. Rifle_3 gives Rifle. Non-weapons land
        /// in the Pistol group.
        /// </summary>
        public static Type GetWeaponType(Type type) {
            switch (type) {
                default:
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3:
                    return Type.Pistol;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:
                    return Type.Shotgun;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    return Type.Rifle;
            }
        }

        /// <summary>
        /// Tier comes from the suffix: no suffix is 1, _2 is 2, _3 is 3. The default branch also
        /// gives 1.
        /// </summary>
        public static int GetWeaponTier(Type type) {
            switch (type) {
                default:
                case Type.Pistol: return 1;
                case Type.Pistol_2: return 2;
                case Type.Pistol_3: return 3;
                case Type.Shotgun: return 1;
                case Type.Shotgun_2: return 2;
                case Type.Shotgun_3: return 3;
                case Type.Rifle: return 1;
                case Type.Rifle_2: return 2;
                case Type.Rifle_3: return 3;
            }
        }

        public static bool IsShotgun(Type type) {
            switch (type) {
                default: return false;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3: return true;
            }
        }

        /// <summary>
        /// Depends only on the family, not the tier: rifles 120, pistols, shotguns and non-weapons
        /// 80.
        /// </summary>
        public static float GetWeaponRange(Type type) {
            switch (type) {
                default:
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3:
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:
                    return 80f;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    return 120f;
            }
        }

        /// <summary>
        /// Also ignores tier: shotgun 30, pistol 15, rifle 10. Non-weapons take the pistol value.
        /// </summary>
        public static int GetWeaponDamage(Type type) {
            switch (type) {
                default:
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3:
                    return 15;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:
                    return 30;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    return 10;
            }
        }

        /// <summary>
        /// The three out values per family are: pistol 100, 45 and 7; shotgun 100, 35 and 6; rifle
        /// 90, 25 and 8. All tiers share their family's values, and non-weapons get the pistol set.
        /// </summary>
        public static void GetWeaponHitChance(Type type, out int maxHitChance, out int minHitChance, out int hitChancePenaltyPerCover) {
            switch (type) {
                default:
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3:
                    maxHitChance = 100;
                    minHitChance = 45;
                    hitChancePenaltyPerCover = 7;
                    break;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3:
                    maxHitChance = 100;
                    minHitChance = 35;
                    hitChancePenaltyPerCover = 6;
                    break;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3:
                    maxHitChance = 90;
                    minHitChance = 25;
                    hitChancePenaltyPerCover = 8;
                    break;
            }
        }

        /// <summary>
        /// Shotgun .4, pistol .15, rifle .1. Tier makes no difference, and non-weapons get the
        /// pistol value.
        /// </summary>
        public static float GetWeaponFireRate(Type type) {
            switch (type) {
                default:
                case Type.Pistol:
                case Type.Pistol_2:
                case Type.Pistol_3: return .15f;
                case Type.Shotgun:
                case Type.Shotgun_2:
                case Type.Shotgun_3: return .4f;
                case Type.Rifle:
                case Type.Rifle_2:
                case Type.Rifle_3: return .1f;
            }
        }

        /// <summary>
        /// Unlike GetItemName, each tier has its own key. default stacks on Pistol, so
        /// GetNameString for None or Armor yields the pistol name.
        /// </summary>
        public static BRT_Localization.Key GetLocalizationKey(Type type) {
            switch(type) {
                default:
                case Type.Pistol: return BRT_Localization.Key.Pistol;
                case Type.Pistol_2: return BRT_Localization.Key.Pistol_2;
                case Type.Pistol_3: return BRT_Localization.Key.Pistol_3;
                
                case Type.Shotgun: return BRT_Localization.Key.Shotgun;
                case Type.Shotgun_2: return BRT_Localization.Key.Shotgun_2;
                case Type.Shotgun_3: return BRT_Localization.Key.Shotgun_3;
                
                case Type.Rifle: return BRT_Localization.Key.Rifle;
                case Type.Rifle_2: return BRT_Localization.Key.Rifle_2;
                case Type.Rifle_3: return BRT_Localization.Key.Rifle_3;
            }
        }

        /// <summary>
        /// Position of the item in the world/on a Unit
        /// </summary>
        public class Position {

            /// <summary>
            /// World reads worldPosition; Inventory reads the holder's position plus
            /// itemHolderOffset.
            /// </summary>
            public enum Type {
                World,
                Inventory,
            }

            public Type type;
            public V_ItemHolder itemHolder;
            public Vector3 worldPosition;

            /// <summary>
            /// Only used in Inventory mode, and set back to zero on every switch between modes.
            /// </summary>
            private Vector3 itemHolderOffset;
            
            public Position(Type type, V_ItemHolder itemHolder) {
                this.type = type;
                this.itemHolder = itemHolder;
            }

            public Position(Type type, Vector3 worldPosition) {
                this.type = type;
                this.worldPosition = worldPosition;
                this.itemHolder = null;
            }

            public bool IsWorld() {
                return type == Type.World;
            }

            public bool IsInventory() {
                return type == Type.Inventory;
            }

            /// <summary>
            /// In Inventory mode the result follows the holder. A holder at (10,5,0) with offset
            /// (0,2,0) gives (10,7,0).
            /// </summary>
            public Vector3 GetPosition() {
                if (IsWorld()) {
                    return worldPosition;
                } else {
                    return itemHolder.GetPosition() + itemHolderOffset;
                }
            }

            public bool HasItemHolder() {
                return itemHolder != null;
            }

            /// <summary>
            /// The offset is reset to zero, so it has to be set again after every grab.
            /// </summary>
            public void SetItemHolder(V_ItemHolder itemHolder) {
                type = Type.Inventory;
                this.itemHolder = itemHolder;
                itemHolderOffset = Vector3.zero;
            }

            public void ClearItemHolder(Vector3 worldPosition) {
                this.worldPosition = worldPosition;
                type = Type.World;
                itemHolder = null;
                itemHolderOffset = Vector3.zero;
            }

            /// <summary>
            /// A held item is dropped where its holder currently stands, without the offset.
            /// Otherwise it keeps its stored world point.
            /// </summary>
            public void ClearItemHolder() {
                if (itemHolder != null) {
                    ClearItemHolder(itemHolder.GetPosition());
                } else {
                    ClearItemHolder(worldPosition);
                }
            }

            public void SetItemHolderOffset(Vector3 itemHolderOffset) {
                this.itemHolderOffset = itemHolderOffset;
            }

        }

        private Type type;
        private Position position;
        /// <summary>
        /// Fixed per item; Create always passes 100, while a loaded item takes its saved value.
        /// </summary>
        private int durabilityMax;
        private int durability;

        /// <summary>
        /// Non-null only while a visual exists, between ShowVisual and HideVisual.
        /// </summary>
        private V_Object vObject;

        private V_Item(Type type, Position position, int durabilityMax) {
            this.type = type;
            this.position = position;
            this.durabilityMax = durabilityMax;
            // Every new item starts at full durability.
            durability = durabilityMax;
        }

        public static V_Item Create(Type type, Vector3 worldPosition) {
            return Create(type, new Position(Position.Type.World, worldPosition));
        }

        public static V_Item Create(Type type, Position position) {
            V_Item vItem = new V_Item(type, position, 100);
            return vItem;
        }

        public void SetPosition(Vector3 vec) {
            // Only worldPosition changes. While the item is held, GetPosition ignores this value.
            position.worldPosition = vec;
        }

        public Vector3 GetPosition() {
            return position.GetPosition();
        }

        public Type GetItemType() {
            return type;
        }

        public bool IsItemBeingHeld() {
            return position.HasItemHolder();
        }

        public V_ItemHolder GetItemHolder() {
            return position.itemHolder;
        }

        public void GrabItem(V_ItemHolder itemHolder) {
            position.SetItemHolder(itemHolder);
        }

        public void DropItem() {
            position.ClearItemHolder();
        }

        public void DropItem(Vector3 pos) {
            position.ClearItemHolder(pos);
        }

        public void SetItemHolderOffsetPosition(Vector3 itemHolderOffset) {
            position.SetItemHolderOffset(itemHolderOffset);
        }

        public float GetDurabilityPercent() {
            // Ratio from 0 to 1, e.g. 25 out of 100 gives 0.25. ShowVisual uses it for the bar's
            // length and colour.
            return (float)durability / durabilityMax;
        }

        public void ReduceDurability(int amount) {
            durability -= amount;
            // Clamped at zero, e.g. 10 minus 15 gives 0, not -5.
            if (durability < 0) {
                durability = 0;
            }
        }

        public void Repair(int repairAmount) {
            durability += repairAmount;
            // Clamped at the maximum, e.g. 95 plus 10 with max 100 gives 100.
            if (durability > durabilityMax) {
                durability = durabilityMax;
            }
        }
        
        public string GetNameString() {
            return BRT_Localization.GetString(GetLocalizationKey(type));
        }

        /// <summary>
        /// JsonUtility writes the public fields of this [Serializable] struct.
        /// </summary>
        [Serializable]
        private struct SaveObject {
            public Type type;
            public int durabilityMax;
            public int durability;
            public bool isVisible;
            public Vector3 worldPosition;
        }

        /// <summary>
        /// Returns the required information string to Save this Item
        /// </summary>
        private SaveObject GetSaveObject() {
            // The holder is not saved. worldPosition comes from GetPosition, so a held item stores
            // its holder's position plus offset. isVisible records whether a visual exists at save
            // time.
            return new SaveObject {
                type = type,
                durabilityMax = durabilityMax,
                durability = durability,
                isVisible = vObject != null,
                worldPosition = GetPosition(),
            };
        }

        public static string Save_Static(V_Item vItem) {
            return vItem.Save();
        }

        public string Save() {
            return JsonUtility.ToJson(GetSaveObject());
        }

        /// <summary>
        /// The item is rebuilt in World mode at the saved point. wasVisible is only handed back to
        /// the caller; no visual is created here.
        /// </summary>
        public static V_Item Load_Static(string saveJson, out bool wasVisible) {
            SaveObject saveObj = JsonUtility.FromJson<SaveObject>(saveJson);
            V_Item vItem = new V_Item(saveObj.type, new Position(Position.Type.World, saveObj.worldPosition), saveObj.durabilityMax);
            vItem.durability = saveObj.durability;
            wasVisible = saveObj.isVisible;
            return vItem;
        }
        
        public V_Object GetVisualVObject() {
            return vObject;
        }

        /// <summary>
        /// Does nothing if a visual already exists. The sprite is taken from parkItem's type, not
        /// from this item's own type field.
        /// </summary>
        public void ShowVisual(Park.Item parkItem) {
            if (vObject == null) {
                Sprite sprite = GetItemSprite(parkItem.GetItemType());
                World_Sprite visual = World_Sprite.Create(GetPosition(), new Vector3(itemSize, itemSize), sprite, Color.white);
                PositionSpriteSorter spriteSorter = visual.gameObject.AddComponent<PositionSpriteSorter>();
                spriteSorter.SetOffset(3);

                // A bar parented to the sprite: local offset (0,-.5), size 4 by .6, with a black
                // background and a green fill.
                World_Bar durabilityBar = new World_Bar(visual.gameObject.transform, new Vector3(0, -.5f), new Vector3(4,.6f), Color.black, Color.green, 1f, 10000);

                vObject = V_Object.CreateObjectGameObject(visual.gameObject);
                // Runs on each update of the V_Object. The sprite follows GetPosition, so a held
                // item moves with its holder. The bar's colour blends red and green by durability:
                // full gives (0,255,0), half gives about (127,127,0), and empty gives (255,0,0).
                vObject.AddActiveLogic(new V_ObjectLogic_Custom((object sender, V_ObjectLogic_Custom.OnUpdateEventArgs e) => {
                    visual.SetPosition(GetPosition());
                    durabilityBar.SetSize(GetDurabilityPercent());
                    Color durabilityBarColor = MyUtils.GetColor255(
                        255 * (1 - GetDurabilityPercent()),
                        255 * (GetDurabilityPercent()),
                        0,
                        255
                    );
                    durabilityBar.SetColor(durabilityBarColor);
                }));

                // A click opens the item inspector only while the debug flag allows item viewing.
                visual.AddButton(delegate {
                    if (BRT_Window_Debug.canViewItemDebug) V_GameHandlerLogic_BattleRoyaleTycoon.CreateItemInspector(parkItem);
                });
            }
        }

        public void HideVisual() {
            if (vObject != null) {
                vObject.DestroySelf();
                // Clearing the reference lets a later ShowVisual build a fresh visual.
                vObject = null;
            }
        }

    }
}
