/*
 * Defines the resource types with their colors, icon tag text, sprites and localized names, plus a
 * mutable Resource counter with add and remove checks. ResourceAmount is either a single type and
 * amount or, when resourceAmountArr is set, a nested list of amounts. Its text and lookup methods
 * recurse through that nesting. CreateTextComplex turns the icon tags made by GetIconText into
 * indexed icon markers for UI_TextComplex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {

    public class Resource {

        /// <summary>
        /// Colors parsed once from hex strings, used by GetColor and GetColorHex for rich-text
        /// tinting.
        /// </summary>
        public static readonly Color goldColor = MyUtils.GetColorFromString("FFC300FF");
        public static readonly Color woodColor = MyUtils.GetColorFromString("89746BFF");
        public static readonly Color stoneColor = MyUtils.GetColorFromString("949494FF");
        public static readonly Color ironColor = MyUtils.GetColorFromString("6D839AFF");
        public static readonly Color diamondColor = MyUtils.GetColorFromString("00FFEAFF");

        /// <summary>
        /// Tag words that GetIconText wraps in separator characters and that CreateTextComplex
        /// searches for.
        /// </summary>
        public const string goldIconText = "GOLD";
        public const string woodIconText = "WOOD";
        public const string stoneIconText = "STONE";
        public const string ironIconText = "IRON";
        public const string diamondIconText = "DIAMOND";

        /// <summary>
        /// GlobalSave and ResourceAmount store these values as integers, so reordering them changes
        /// what saved data means.
        /// </summary>
        public enum Type {
            Gold,
            Wood,
            Iron,
            Stone,
            Diamond,
        }

        public Type type;
        public int amount;

        public static string GetColorHex(Type type) {
            Color color = GetColor(type);
            return MyUtils.GetStringFromColor(color);
        }

        /// <summary>
        /// Example: Gold with the default separator gives "#GOLD#"; an unknown type falls to the
        /// default label and is treated as Gold.
        /// </summary>
        public static string GetIconText(Type type, char separatorChar = '#') {
            switch (type) {
            default:
            case Type.Gold: return separatorChar + goldIconText + separatorChar;
            case Type.Wood: return separatorChar + woodIconText + separatorChar;
            case Type.Iron: return separatorChar + stoneIconText + separatorChar;
            case Type.Stone: return separatorChar + ironIconText + separatorChar;
            case Type.Diamond: return separatorChar + diamondIconText + separatorChar;
            }
        }

        public static Color GetColor(Type type) {
            switch (type) {
            default:
            case Type.Gold: return goldColor;
            case Type.Wood: return woodColor;
            case Type.Iron: return ironColor;
            case Type.Stone: return stoneColor;
            case Type.Diamond: return diamondColor;
            }
        }

        /// <summary>
        /// Linear search of the sprite holder's icon array; returns the first match, or null if the
        /// type has no entry.
        /// </summary>
        public static Sprite GetSprite(Type type) {
            foreach (SpriteHolder.NinjaTycoonResourceIcon ninjaTycoonResourceIcon in SpriteHolder.instance.ninjaTycoonResourceIconArr) {
                if (ninjaTycoonResourceIcon.resourceType == type) {
                    return ninjaTycoonResourceIcon.sprite;
                }
            }
            return null;
        }

        /// <summary>
        /// The icon array order gives the marker indices below: index 0 Gold, 1 Wood, 2 Iron, 3
        /// Stone, 4 Diamond.
        /// </summary>
        public static CodeMonkey.Utils.UI_TextComplex CreateTextComplex(Transform parent, Vector2 anchoredPosition, int fontSize, string text, Font font = null) {
            CodeMonkey.Utils.UI_TextComplex.Icon[] iconList = new CodeMonkey.Utils.UI_TextComplex.Icon[] {
                new CodeMonkey.Utils.UI_TextComplex.Icon(GetSprite(Type.Gold), new Vector2(fontSize, fontSize), Color.white),
                new CodeMonkey.Utils.UI_TextComplex.Icon(GetSprite(Type.Wood), new Vector2(fontSize, fontSize), Color.white),
                new CodeMonkey.Utils.UI_TextComplex.Icon(GetSprite(Type.Iron), new Vector2(fontSize, fontSize), Color.white),
                new CodeMonkey.Utils.UI_TextComplex.Icon(GetSprite(Type.Stone), new Vector2(fontSize, fontSize), Color.white),
                new CodeMonkey.Utils.UI_TextComplex.Icon(GetSprite(Type.Diamond), new Vector2(fontSize, fontSize), Color.white),
            };
            char separatorChar = '#';
            // Any text with icon tags already contains '#', so such text gets '|' as its marker
            // separator.
            if (text.Contains("" + separatorChar)) separatorChar = '|';
            // Example: "Cost #GOLD# 5" becomes "Cost |0 5", and UI_TextComplex draws icon 0 at the
            // marker.
            text = text.Replace(GetIconText(Type.Gold), separatorChar + "0");
            text = text.Replace(GetIconText(Type.Wood), separatorChar + "1");
            text = text.Replace(GetIconText(Type.Iron), separatorChar + "2");
            text = text.Replace(GetIconText(Type.Stone), separatorChar + "3");
            text = text.Replace(GetIconText(Type.Diamond), separatorChar + "4");
            return new CodeMonkey.Utils.UI_TextComplex(parent, anchoredPosition, fontSize, separatorChar, text, iconList, font);
        }

        public static string GetTypeString(Type type) {
            switch (type) {
            // Types outside the five known ones fall back to the enum name.
            default: return "" + type;
            case Type.Gold: return Localization.GetString(Localization.Key.Gold);
            case Type.Wood: return Localization.GetString(Localization.Key.Wood);
            case Type.Iron: return Localization.GetString(Localization.Key.Iron);
            case Type.Stone: return Localization.GetString(Localization.Key.Stone);
            case Type.Diamond: return Localization.GetString(Localization.Key.Diamond);
            }
        }


        public void Add(int amount) {
            // Checked before the add, so any Add to an empty iron or diamond stock shows that
            // resource in the info window, even an Add of zero.
            if (this.amount == 0 && type == Type.Iron) {
                V_Window_NinjaTycoon_Info.SetResourceIronVisible();
            }
            if (this.amount == 0 && type == Type.Diamond) {
                V_Window_NinjaTycoon_Info.SetResourceDiamondVisible();
            }
            this.amount += amount;
        }

        /// <summary>
        /// No lower bound is checked here, so the amount can go negative; TryRemove is the checked
        /// path.
        /// </summary>
        public void Remove(int amount) {
            this.amount -= amount;
        }

        public bool HasAmount(int amount) {
            return amount <= this.amount;
        }

        /// <summary>
        /// Example: with amount 10, TryRemove(12) returns false and leaves 10, while TryRemove(10)
        /// leaves 0 and returns true.
        /// </summary>
        public bool TryRemove(int amount) {
            if (HasAmount(amount)) {
                Remove(amount);
                return true;
            } else {
                return false;
            }
        }

    }

    public partial struct ResourceAmount {

        /// <summary>
        /// When non-null, this struct is a composite and its own resourceType and amount are
        /// ignored by the text and lookup methods.
        /// </summary>
        public ResourceAmount[] resourceAmountArr;

        public Resource.Type resourceType;
        public int amount;

        public ResourceAmount(Resource.Type resourceType, int amount) {
            this.resourceAmountArr = null;
            this.resourceType = resourceType;
            this.amount = amount;
        }

        /// <summary>
        /// A composite gets Gold and 0 as placeholder single-value fields.
        /// </summary>
        public ResourceAmount(params ResourceAmount[] resourceAmountArr) {
            this.resourceAmountArr = resourceAmountArr;
            resourceType = Resource.Type.Gold;
            amount = 0;
        }


        /// <summary>
        /// An empty third entry means a single amount; otherwise the entry holds nested amounts
        /// read back recursively as an array.
        /// </summary>
        private ResourceAmount(string save) {
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "RESOURCEAMOUNT");
            resourceType = MyUtils.GetEnumFromStringInt<Resource.Type>(saveArr[0]);
            amount = int.Parse(saveArr[1]);
            if (saveArr[2] == string.Empty) {
                resourceAmountArr = null;
            } else {
                resourceAmountArr = MyUtils.Load_Array(saveArr[2], Load, "#RESOURCEAMOUNTARR#");
            }
        }

        /// <summary>
        /// A composite joins the text of its children, each followed by two spaces, so the result
        /// ends with trailing spaces.
        /// </summary>
        public string GetComplexText() {
            if (resourceAmountArr == null) {
                return Resource.GetIconText(resourceType) + " <color=#" + Resource.GetColorHex(resourceType) + ">" + amount + "</color>";
            }
            string complexText = string.Empty;
            foreach (ResourceAmount resourceAmountSingle in resourceAmountArr) {
                complexText += resourceAmountSingle.GetComplexText() + "  ";
            }
            return complexText;
        }

        public override string ToString() {
            if (resourceAmountArr == null) {
                return Resource.GetTypeString(resourceType) + ": " + amount;
            } else {
                string complexText = string.Empty;
                foreach (ResourceAmount resourceAmountSingle in resourceAmountArr) {
                    complexText += resourceAmountSingle.ToString() + "; ";
                }
                return complexText;
            }
        }

        /// <summary>
        /// For a composite, returns the first flattened entry of that type; later entries of the
        /// same type are not added in.
        /// </summary>
        public int GetAmount(Resource.Type resourceType) {
            if (resourceAmountArr == null) {
                if (this.resourceType == resourceType) {
                    return amount;
                } else {
                    return 0;
                }
            } else {
                foreach (ResourceAmount resourceAmount in GetNormalizedList()) {
                    if (resourceAmount.resourceType == resourceType) {
                        return resourceAmount.amount;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Flattens any nesting depth into single-type entries in order; a single amount gives a
        /// one-item list.
        /// </summary>
        public List<ResourceAmount> GetNormalizedList() {
            List<ResourceAmount> resourceList = new List<ResourceAmount>();
            if (resourceAmountArr == null) {
                resourceList.Add(new ResourceAmount(resourceType, amount));
            } else {
                foreach (ResourceAmount resourceAmount in resourceAmountArr) {
                    resourceList.AddRange(resourceAmount.GetNormalizedList());
                }
            }
            return resourceList;
        }

    }
}
