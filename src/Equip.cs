/*
 * Keeps the village's stock of crafted equipment in one static list and decides which ninja wears
 * which piece. Crafting adds a new unassigned Equip to the list and, unless done silently, raises
 * OnEquipCrafted, whose handler from Init runs the auto-equip pass that moves better-tier pieces
 * onto ninjas in the level. An Equip is free while its ninja field is null, and the counts,
 * filters and the 10-per-type crafting cap are all read from that list. The nested TypeInfo table
 * supplies tier, skill slot, bonus, crafting time and cost per type. Save and load store each
 * piece as its type plus its ninja's id, and list positions serve as equip ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
    /// <summary>
    /// One crafted piece; several instances may share a Type, and each one belongs to at most one
    /// ninja through its ninja field.
    /// </summary>
    public class Equip {
        /// <summary>
        /// Wraps adding and removing handlers on OnEquipCrafted so other code can subscribe through
        /// one object; it is built in InitSubUnsub_Static and nulled by CleanUp.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnEquipCrafted_SubUnsub;
        public static event EventHandler OnEquipCrafted;
        /// <summary>
        /// Null until Init or Load sets it, so the static queries below throw if they are called
        /// earlier.
        /// </summary>
        public static List<Equip> craftedEquipList;
        /// <summary>
        /// Returned by LoadId for an id outside the list; its TypeInfo has tier 0, so any piece of
        /// tier 1 or higher beats it in the auto-equip comparison.
        /// </summary>
        public static readonly Equip None = new Equip(Type.None);
        /// <summary>
        /// Names pair a skill slot with a tier digit; every value, None included, has an entry in
        /// TypeInfo's table, so lookups by Type cannot miss.
        /// </summary>
        public enum Type { None, STE_0, ATK_0, SUP_0, AGI_0, STE_1, ATK_1, SUP_1, AGI_1, STE_2, ATK_2, SUP_2, AGI_2, STE_3, ATK_3, SUP_3, AGI_3, }

        public Type type;
        /// <summary>
        /// Null means unassigned; IsAvailable and the village counts depend on this.
        /// </summary>
        public Ninja ninja;

        public Equip(Type type) {
            this.type = type;
            // No stat bonus whatsoever after crafting, you need to assign it to a ninja to get the stats

        }

        /// <summary>
        /// Builds a piece from one saved entry, where field 0 is the type's integer form and field
        /// 1 is the owning ninja's id. The ninja is resolved only when LoadLinkReferences is
        /// invoked, so until then the piece counts as unassigned.
        /// </summary>
        private Equip(string save) {
            // Load Type from Save
            string[] content = MyUtils.LoadStringWithEndpoints(save, "EQUIPSINGLE");
            type = MyUtils.GetEnumFromStringInt<Type>(content[0]);
            ninja = null;
            LoadLinkReferences += () => {
                ninja = Ninja.LoadId(int.Parse(content[1]));
            };
            // No stat bonus whatsoever until LoadLinkReferences, you need to assign it to a ninja to get the stats
        }

        static void InitSubUnsub_Static() {
            OnEquipCrafted_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => OnEquipCrafted += h,
                (EventHandler h) => OnEquipCrafted -= h
            );
        }

        /// <summary>
        /// Drops every subscriber and the list, so a later Init starts without handlers left over
        /// from a previous run.
        /// </summary>
        public static void CleanUp() {
            OnEquipCrafted_SubUnsub = null;
            OnEquipCrafted = null;
            craftedEquipList = null;
        }

        /// <summary>
        /// Must run before crafting or querying, because it creates the list. Calling CleanUp first
        /// means repeated Init calls leave exactly one AutoEquipAllAvailable handler instead of
        /// stacking them.
        /// </summary>
        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();
            craftedEquipList = new List<Equip>();

            // Every piece crafted through CraftEquip triggers a full auto-equip pass;
            // CraftEquip_Silent bypasses this.
            OnEquipCrafted += delegate (object sender, EventArgs e) {
                AutoEquipAllAvailable();
            };
        }

        /// <summary>
        /// Counts pieces of the type that are not tied up with a region-securing ninja: unassigned
        /// pieces plus pieces whose ninja returns false from IsSecuringRegion. For example, 3
        /// unassigned, 1 on a ninja in the level and 2 on ninjas securing regions gives 4.
        /// </summary>
        public static int GetEquipAmountInVillage(Equip.Type equipType) {
            // Get amount of equip crafted of equiptype in village (not assigned to a ninja)
            int count = 0;
            foreach (Equip equip in craftedEquipList) {
                if (equip.type == equipType) {
                    if (equip.IsAvailable()) {
                        count++;
                    } else {
                        Ninja ninja = equip.ninja;
                        if (!ninja.IsSecuringRegion()) {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Only unassigned pieces qualify, so pieces held by a ninja in the level are left out even
        /// though GetEquipAmountInVillage counts them.
        /// </summary>
        public static List<Equip> GetAvailableEquipList() {
            // Returns list of all available-to-assign equips
            List<Equip> equipList = new List<Equip>();
            foreach (Equip equip in craftedEquipList) {
                if (equip.IsAvailable()) {
                    equipList.Add(equip);
                }
            }
            return equipList;
        }

        /// <summary>
        /// Same filter, narrowed to one skill slot taken from the type's TypeInfo.
        /// </summary>
        public static List<Equip> GetAvailableEquipList(Ninja.Skill.Type skillType) {
            // Returns list of all available-to-assign equips
            List<Equip> equipList = new List<Equip>();
            foreach (Equip equip in craftedEquipList) {
                if (equip.IsAvailable()) {
                    if(equip.GetSkillType() == skillType) {
                        equipList.Add(equip);
                    }
                }
            }
            return equipList;
        }

        /// <summary>
        /// Tier comes from TypeInfo, so tier 0 matches the four basic types as well as None.
        /// </summary>
        public static List<Equip> GetAvailableEquipList(int tier) {
            // Returns list of all available-to-assign equips of tier
            List<Equip> equipList = new List<Equip>();
            foreach (Equip equip in craftedEquipList) {
                if (equip.IsAvailable()) {
                    if (equip.GetTier() == tier) {
                        equipList.Add(equip);
                    }
                }
            }
            return equipList;
        }

        public static List<Equip> GetAvailableEquipList(Ninja.Skill.Type skillType, int tier) {
            // Returns list of all available-to-assign equips of skillType and tier
            List<Equip> equipList = new List<Equip>();
            foreach (Equip equip in craftedEquipList) {
                if (equip.IsAvailable()) {
                    if(equip.GetSkillType() == skillType && equip.GetTier() == tier) {
                        equipList.Add(equip);
                    }
                }
            }
            return equipList;
        }

        /// <summary>
        /// Fires OnEquipCrafted after the piece is already in the list, so handlers such as the
        /// auto-equip pass can see and assign it.
        /// </summary>
        public static void CraftEquip(Type type) {
            // Crafting equip means generating a new instance of this specific Type of Equip that is free to assign to a ninja
            Equip equip = new Equip(type);
            craftedEquipList.Add(equip);
            OnEquipCrafted?.Invoke(equip, EventArgs.Empty); // Event only invoked here, as only crafting queue should invoke it
        }
        /// <summary>
        /// Adds a piece without raising OnEquipCrafted, so no auto-equip pass runs, and returns the
        /// piece for the caller to assign or inspect.
        /// </summary>
        public static Equip CraftEquip_Silent(Type type) {
            // Crafting equip means generating a new instance of this specific Type of Equip that is free to assign to a ninja
            Equip equip = new Equip(type);
            craftedEquipList.Add(equip);
            return equip;
        }

        /// <summary>
        /// Crafts one piece for each of the four slots for tier 1, 2 or 3 and ignores any other
        /// value; each CraftEquip call raises the event, so auto-equip runs four times.
        /// </summary>
        public static void CraftEquipTier(int tier) {
            // Crafts all Equip in a specific tier
            switch (tier) {
                case 1:
                    CraftEquip(Type.STE_1);
                    CraftEquip(Type.ATK_1);
                    CraftEquip(Type.SUP_1);
                    CraftEquip(Type.AGI_1);
                    break;
                case 2:
                    CraftEquip(Type.STE_2);
                    CraftEquip(Type.ATK_2);
                    CraftEquip(Type.SUP_2);
                    CraftEquip(Type.AGI_2);
                    break;
                case 3:
                    CraftEquip(Type.STE_3);
                    CraftEquip(Type.ATK_3);
                    CraftEquip(Type.SUP_3);
                    CraftEquip(Type.AGI_3);
                    break;
            }
        }

        /// <summary>
        /// Caps a type at 10 across the village and the crafting queue together. With 7 in the
        /// village and 2 queued, 9 &lt; 10 allows one more; with 3 queued the total of 10 blocks
        /// it. Pieces on region-securing ninjas are not part of the village count.
        /// </summary>
        public static bool CanCraftAnother(List<Equip.Type> craftingQueue, Equip.Type type) {
            int queueAmount = 0;
            foreach (Equip.Type queueType in craftingQueue) {
                if (queueType == type) queueAmount++;
            }
            // Can only have 10 equips of one type in the village
            return GetEquipAmountInVillage(type) + queueAmount < 10;
        }

        /// <summary>
        /// Tier 1 types and None are always craftable; every other type, including the tier 0 ones,
        /// depends on Research.IsUnlocked.
        /// </summary>
        public static bool CanCraft(Type type) {
            switch (type) {
                case Type.STE_1:
                case Type.ATK_1:
                case Type.SUP_1:
                case Type.AGI_1:
                case Type.None:
                    // Tier 1
                    return true;
                default:
                    // Tier 2/3
                    return Research.IsUnlocked(type);
            }
        }
        public static Sprite GetSprite(Type type) {
            return TypeInfo.GetSprite(type);
        }

        /// <summary>
        /// Scans a snapshot of unassigned pieces. The first piece AutoEquip places restarts the
        /// pass recursively on a fresh list, and the break then abandons the stale snapshot. The
        /// pass ends when a scan assigns nothing, and the recursion depth grows by one per
        /// assignment.
        /// </summary>
        public static void AutoEquipAllAvailable() {
            // This method is called after a new Equip was crafted, or after a Level is completed
            List<Equip> equipList = GetAvailableEquipList();
            foreach (Equip equip in equipList) {
                if (AutoEquip(equip, true)) {
                    break; // Start from beginning
                }
            }
        }
        /// <summary>
        /// Gives the piece to the first ninja in the level whose current piece in the same skill
        /// slot has a strictly lower tier. A tier 2 Kunai therefore replaces a tier 1 or tier 0 one
        /// but not another tier 2, and a tier 0 piece never replaces anything. Returns whether it
        /// assigned, so the caller can restart its scan.
        /// </summary>
        public static bool AutoEquip(Equip equip, bool recursive) {
            // Automatically equip all ninjas currently in village with the better tier available equips
            List<Ninja> ninjaList = Ninja.GetNinjaListInLevel();
            foreach (Ninja ninja in ninjaList) {
                Equip ninjaEquip = ninja.GetEquip(equip.GetSkillType());
                if (equip.GetTier() > ninjaEquip.GetTier()) {
                    ninja.SetEquip(equip.GetSkillType(), equip);
                    // With recursive true, the whole available list is re-scanned before
                    // returning, which is how AutoEquipAllAvailable repeats.
                    if (recursive) {
                        AutoEquipAllAvailable();
                    }
                    return true; // Start from beginning
                }
            }
            return false;
        }

        /// <summary>
        /// Upgrades one ninja from the unassigned pieces, taken in list order. The slot is read
        /// again on each iteration, so if GetEquip reflects the preceding SetEquip the outcome
        /// depends on order: a tier 1 then a tier 3 Kunai ends with tier 3, while tier 3 then tier
        /// 1 leaves the tier 1 unused.
        /// </summary>
        public static void AutoEquip(Ninja ninja) {
            List<Equip> equipList = GetAvailableEquipList();
            foreach (Equip equip in equipList) {
                Equip ninjaEquip = ninja.GetEquip(equip.GetSkillType());
                if (equip.GetTier() > ninjaEquip.GetTier()) {
                    ninja.SetEquip(equip.GetSkillType(), equip);
                }
            }
        }

        // Save / Load
        public static string Save() {
            // The second element is an empty placeholder; Load reads only element 0.
            string[] content = new string[] {
                MyUtils.Save_List(craftedEquipList, Save_Static, "#EQUIPLIST#"),
                ""
            };
            return MyUtils.SaveStringWithEndpoints(content, "EQUIP");
        }
        public static void FirstUpdate_Load(string save) {
            Load(save);
        }
        public static void Load(string save) {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "EQUIP");
            // Guards an empty result so that content[0] exists; the list is then built from an
            // empty string.
            if (content.Length == 0) content = new string[] { "" };
            // Replaces the list wholesale. Ids from SaveId index into it, so pieces keep their ids
            // only if they come back in the saved order.
            craftedEquipList = MyUtils.Load_List(content[0], Load_Single, "#EQUIPLIST#");
        }
        
        /// <summary>
        /// A null ninja concatenates as empty text, so an unassigned piece prints as its type
        /// followed by a space.
        /// </summary>
        public override string ToString() {
            return type + " " + ninja;
        }

        public void ClearNinja() {
            SetNinja(null);
        }
        public void SetNinja(Ninja ninja) {
            this.ninja = ninja;
        }
        public bool IsAvailable() {
            return ninja == null;
        }
        /// <summary>
        /// True for unassigned pieces and for pieces whose ninja is not securing a region, the same
        /// rule GetEquipAmountInVillage applies.
        /// </summary>
        public bool IsInLevel() {
            // Can be assigned away
            return ninja == null || !ninja.IsSecuringRegion();
        }
        public bool IsAvailableOrInLevel() {
            return IsAvailable() || IsInLevel();
        }
        /// <summary>
        /// These accessors all read the shared TypeInfo table, so changing a type's values there
        /// changes every piece of that type.
        /// </summary>
        public int GetTier() {
            return TypeInfo.GetTypeInfo(type).tier;
        }
        public Ninja.Skill.Type GetSkillType() {
            return TypeInfo.GetTypeInfo(type).skillType;
        }
        public float GetSkillLevel() {
            return TypeInfo.GetTypeInfo(type).skillLevel;
        }
        public Sprite GetSprite() {
            return GetSprite(type);
        }
        public string GetNameTierString() {
            return TypeInfo.GetNameTierString(type);
        }

        /// <summary>
        /// Inverse of SaveId: any id outside 0..Count-1 yields None instead of throwing, including
        /// the -1 that SaveId returns for a piece not in the list.
        /// </summary>
        public static Equip LoadId(int id) {
            if (id >= 0 && id < craftedEquipList.Count) {
                return craftedEquipList[id];
            } else {
                return None;
            }
        }
        /// <summary>
        /// Position in craftedEquipList, found by a linear search; -1 when the piece is not in the
        /// list.
        /// </summary>
        public int SaveId() {
            return craftedEquipList.IndexOf(this);
        }

        public static string Save_Static(NinjaTycoon.Equip single) { return single.Save_Single(); }
        /// <summary>
        /// Writes two fields, the type as an integer and the ninja's SaveId (or -1 when
        /// unassigned), which the private constructor reads back in that order.
        /// </summary>
        public string Save_Single() {
            string[] content = new string[] {
                "" + MyUtils.SaveEnumAsStringInt(type),
                "" + (ninja == null ? "-1" : "" + ninja.SaveId())
            };
            return MyUtils.SaveStringWithEndpoints(content, "EQUIPSINGLE");
        }
        public static Equip Load_Single(string save) {
            return new Equip(save);
        }




        /// <summary>
        /// Per-type constants held in a dictionary built once by the static constructor; crafting
        /// time is counted in ticks, and skillLevel is a fraction displayed as a percentage.
        /// </summary>
        public class TypeInfo {
            // Information about Tier, Skill, Level for a given equip Type, also for crafting
            public static readonly Dictionary<Type, TypeInfo> typeInfoDic;

            public ResourceAmount craftingCost;
            public int craftingTickTime;
            public int tier;
            public float skillLevel;
            public Localization.Key slotLocalizationKey;
            public Ninja.Skill.Type skillType;


            public TypeInfo(int tier, int craftingTickTime, float skillLevel, NinjaTycoon.Ninja.Skill.Type skillType, Localization.Key slotLocalizationKey, ResourceAmount craftingCost) {
                this.tier = tier;
                this.craftingTickTime = craftingTickTime;
                this.skillLevel = skillLevel;
                this.skillType = skillType;
                this.slotLocalizationKey = slotLocalizationKey;
                this.craftingCost = craftingCost;
            }

            public static TypeInfo GetTypeInfo(Type type) {
                // Dictionary indexer; the table covers every Type, so this throws only for a value
                // outside the enum.
                return typeInfoDic[type];
            }
            /// <summary>
            /// Searches the icon array linearly on every call; returns null when no icon is
            /// registered for the type.
            /// </summary>
            public static Sprite GetSprite(Type type) {
                foreach (SpriteHolder.NinjaTycoonEquipIcon icon in SpriteHolder.instance.ninjaTycoonEquipIconArr) {
                    if(icon.equipType == type) {
                        return icon.sprite;
                    }
                }
                return null;
            }
            public static string GetTierString(Type type) {
                return Localization.GetString(Localization.Key.Tier, typeInfoDic[type].tier.ToString());
            }
            public static string GetNameTierString(Type type) {
                return Localization.GetString(typeInfoDic[type].slotLocalizationKey) + " " + GetTierString(type);
            }
            public static string GetSkillLevelString(Type type) {
                // Shows the bonus as a rounded percentage after the skill's name, so a skillLevel
                // of .62 becomes "+62".
                return Ninja.Skill.GetLocalizationString(typeInfoDic[type].skillType) + " +" + Mathf.Round(typeInfoDic[type].skillLevel * 100);
            }
            /// <summary>
            /// Takes the CheaperCosts bonus from the Inspire sub-building off the base cost as a
            /// fraction. If the operators work per resource, a bonus of 0.25 on 40 Gold leaves 40 -
            /// 10 = 30, and a bonus of 0 leaves the cost unchanged.
            /// </summary>
            public static ResourceAmount GetCraftingCost(Type type) {
                ResourceAmount craftingCost = typeInfoDic[type].craftingCost;
                craftingCost -= craftingCost * V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.GetBonusEffect(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.Bonus.CheaperCosts);
                return craftingCost;
            }

            /// <summary>
            /// Tier 0 entries cost nothing, take no ticks and give no bonus. Higher tiers raise
            /// time, bonus and cost together, for example 70, 140 and 200 ticks for tiers 1 to 3.
            /// </summary>
            static TypeInfo() {
                // Create TypeInfo Dictionary
                Dictionary<Type, TypeInfo> dictionary = new Dictionary<Type, TypeInfo>();

                // Type, Tier, CraftTicks, SkillLevel
                dictionary.Add(Type.None, new TypeInfo(0, 0, 0f, Ninja.Skill.Type.Stealth, Localization.Key.None, new ResourceAmount()));
                dictionary.Add(Type.STE_0, new TypeInfo(0, 0, 0f, Ninja.Skill.Type.Stealth, Localization.Key.Helmet, new ResourceAmount()));
                dictionary.Add(Type.ATK_0, new TypeInfo(0, 0, 0f, Ninja.Skill.Type.Attack, Localization.Key.Kunai, new ResourceAmount()));
                dictionary.Add(Type.SUP_0, new TypeInfo(0, 0, 0f, Ninja.Skill.Type.Support, Localization.Key.Armor, new ResourceAmount()));
                dictionary.Add(Type.AGI_0, new TypeInfo(0, 0, 0f, Ninja.Skill.Type.Agility, Localization.Key.Boots, new ResourceAmount()));

                // Tier 1
                dictionary.Add(Type.STE_1, new TypeInfo(1, 70, .4f, Ninja.Skill.Type.Stealth, Localization.Key.Helmet, new ResourceAmount(Resource.Type.Gold, 40)));
                dictionary.Add(Type.ATK_1, new TypeInfo(1, 70, .4f, Ninja.Skill.Type.Attack, Localization.Key.Kunai, new ResourceAmount(Resource.Type.Gold, 40)));
                dictionary.Add(Type.SUP_1, new TypeInfo(1, 70, .4f, Ninja.Skill.Type.Support, Localization.Key.Armor, new ResourceAmount(Resource.Type.Gold, 40)));
                dictionary.Add(Type.AGI_1, new TypeInfo(1, 70, .4f, Ninja.Skill.Type.Agility, Localization.Key.Boots, new ResourceAmount(Resource.Type.Gold, 40)));

                // Tier 2
                dictionary.Add(Type.STE_2, new TypeInfo(2, 140, .62f, Ninja.Skill.Type.Stealth, Localization.Key.Helmet, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 80), new ResourceAmount(Resource.Type.Iron, 30) })));
                dictionary.Add(Type.ATK_2, new TypeInfo(2, 140, .62f, Ninja.Skill.Type.Attack, Localization.Key.Kunai, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 80), new ResourceAmount(Resource.Type.Iron, 30) })));
                dictionary.Add(Type.SUP_2, new TypeInfo(2, 140, .62f, Ninja.Skill.Type.Support, Localization.Key.Armor, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 80), new ResourceAmount(Resource.Type.Iron, 30) })));
                dictionary.Add(Type.AGI_2, new TypeInfo(2, 140, .62f, Ninja.Skill.Type.Agility, Localization.Key.Boots, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 80), new ResourceAmount(Resource.Type.Iron, 30) })));

                // Tier 3
                dictionary.Add(Type.STE_3, new TypeInfo(3, 200, 1f, Ninja.Skill.Type.Stealth, Localization.Key.Helmet, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 200), new ResourceAmount(Resource.Type.Iron, 60), new ResourceAmount(Resource.Type.Diamond, 5) })));
                dictionary.Add(Type.ATK_3, new TypeInfo(3, 200, 1f, Ninja.Skill.Type.Attack, Localization.Key.Kunai, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 200), new ResourceAmount(Resource.Type.Iron, 60), new ResourceAmount(Resource.Type.Diamond, 5) })));
                dictionary.Add(Type.SUP_3, new TypeInfo(3, 200, 1f, Ninja.Skill.Type.Support, Localization.Key.Armor, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 200), new ResourceAmount(Resource.Type.Iron, 60), new ResourceAmount(Resource.Type.Diamond, 5) })));
                dictionary.Add(Type.AGI_3, new TypeInfo(3, 200, 1f, Ninja.Skill.Type.Agility, Localization.Key.Boots, new ResourceAmount(new ResourceAmount[] { new ResourceAmount(Resource.Type.Gold, 200), new ResourceAmount(Resource.Type.Iron, 60), new ResourceAmount(Resource.Type.Diamond, 5) })));

                typeInfoDic = dictionary;
            }
        }
    }
}
