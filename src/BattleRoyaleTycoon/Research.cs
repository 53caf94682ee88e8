/*
 * Tracks which research types are unlocked, runs one active research slot, and saves both as JSON.
 * TypeInfo's static table gives each Type its gold cost, tick count, display name and
 * prerequisites. TryBeginResearching spends the cost and creates an Activity, and
 * AddResearchActivityTick advances it. When the Activity reaches its tick count it calls
 * ResearchComplete, which clears the active slot and unlocks the type. unlockedList and
 * activeResearchActivity are static state shared by every method, so Init or Init_Load must run
 * before IsUnlocked, AddTick or CanUnlock, because CleanUp leaves the list null.
 */
namespace BattleRoyaleTycoon {
    public class Research {
        /// <summary>
        /// JsonUtility writes these values as their integers in both save structs, so inserting or
        /// reordering members changes which research an older save refers to. None is unlocked from
        /// the start by Init.
        /// </summary>
        public enum Type {
            None,
            ResearchSpeed_2,
            ResearchSpeed_3,
            ResearchSpeed_4,
            Pistol_Tier2,
            Pistol_Tier3,
            Rifle_Tier2,
            Rifle_Tier3,
            Shotgun_Tier2,
            Shotgun_Tier3,
            Arena_Duel_Medium,
            Arena_TDM_Medium,
            Arena_TDM_Large,
            Arena_CTF_Small,
            Arena_CTF_Medium,
            Arena_CTF_Large,
            Arena_BR_Medium,
            Arena_BR_Large,
            AgilityTarget,
            DuelShowdown,
            ParkSize,
            ParkSize_2,
            ParkSize_3,
        }


        /// <summary>
        /// Built by InitSubUnsub_Static as a pair of delegates that add and remove a handler on
        /// OnResearchUnlocked; CleanUp sets it back to null.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnResearchUnlocked_SubUnsub;
        /// <summary>
        /// Raised by UnlockResearch with the Type, boxed, as sender and EventArgs.Empty, so
        /// handlers read the unlocked research from sender.
        /// </summary>
        public static event System.EventHandler OnResearchUnlocked;
        private static void InitSubUnsub_Static() {
            OnResearchUnlocked_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                delegate (System.EventHandler h) {
                    OnResearchUnlocked += h;
                },
                delegate (System.EventHandler h) {
                    OnResearchUnlocked -= h;
                }
            );
        }


        /// <summary>
        /// Holds every unlocked Type, with None added by Init; Load replaces the whole list with
        /// the saved one.
        /// </summary>
        private static System.Collections.Generic.List<Type> unlockedList;


        // Sub-class contains Research Info
        public class TypeInfo {
            /// <summary>
            /// Every Type value has exactly one entry, added in the static constructor;
            /// Dictionary.Add throws on a repeated key, which would fail this type's
            /// initialisation. The trailing argument of an entry names only the previous step of
            /// its chain, so Arena_CTF_Large needs Arena_CTF_Medium, which in turn needs
            /// Arena_CTF_Small.
            /// </summary>
            public static readonly System.Collections.Generic.Dictionary<Type, TypeInfo> typeInfoDic;
            static TypeInfo() {
                System.Collections.Generic.Dictionary<Type, TypeInfo> dic = new System.Collections.Generic.Dictionary<Type, TypeInfo>();

                // None has a cost and tick count but an empty name; it is already in unlockedList
                // after Init, so TryBeginResearching refuses it.
                dic.Add(Type.None,
                    new TypeInfo(new GoldCost(100_000), 250,
                        delegate () {
                            return string.Empty;
                        }));
                dic.Add(Type.Arena_TDM_Medium,
                    new TypeInfo(new GoldCost(100_000), 6000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.TeamDeathmatch) + " " + BRT_Localization.GetString(BRT_Localization.Key.Medium);
                        }));
                dic.Add(Type.Arena_TDM_Large,
                    new TypeInfo(new GoldCost(300_000), 15000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.TeamDeathmatch) + " " + BRT_Localization.GetString(BRT_Localization.Key.Large);
                        }, Type.Arena_TDM_Medium));

                dic.Add(Type.Arena_Duel_Medium,
                    new TypeInfo(new GoldCost(100_000), 3500,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.Duel) + " " + BRT_Localization.GetString(BRT_Localization.Key.Medium);
                        }));

                dic.Add(Type.Arena_CTF_Small,
                    new TypeInfo(new GoldCost(50_000), 3500,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag) + " " + BRT_Localization.GetString(BRT_Localization.Key.Small);
                        }));
                dic.Add(Type.Arena_CTF_Medium,
                    new TypeInfo(new GoldCost(200_000), 7000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag) + " " + BRT_Localization.GetString(BRT_Localization.Key.Medium);
                        }, Type.Arena_CTF_Small));
                dic.Add(Type.Arena_CTF_Large,
                    new TypeInfo(new GoldCost(300_000), 12000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag) + " " + BRT_Localization.GetString(BRT_Localization.Key.Large);
                        }, Type.Arena_CTF_Medium));

                dic.Add(Type.Arena_BR_Medium,
                    new TypeInfo(new GoldCost(300_000), 6000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " Battle Royale " + BRT_Localization.GetString(BRT_Localization.Key.Medium);
                        }));
                dic.Add(Type.Arena_BR_Large,
                    new TypeInfo(new GoldCost(400_000), 20000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Arena) + " Battle Royale " + BRT_Localization.GetString(BRT_Localization.Key.Large);
                        }, Type.Arena_BR_Medium));

                // Speed Chain 1
                dic.Add(Type.ResearchSpeed_2,
                    new TypeInfo(new GoldCost(200_000), 3000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ResearchSpeed);
                        }));
                // Each speed step lists the one before it, so ResearchSpeed_4 passes CanUnlock
                // only after ResearchSpeed_2 and ResearchSpeed_3; Activity.AddTick reads these
                // three unlocks to add extra ticks.
                dic.Add(Type.ResearchSpeed_3,
                    new TypeInfo(new GoldCost(500_000), 8000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ResearchSpeed) + " 2";
                        }, Type.ResearchSpeed_2));
                dic.Add(Type.ResearchSpeed_4,
                    new TypeInfo(new GoldCost(800_000), 20000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ResearchSpeed) + " 3";
                        }, Type.ResearchSpeed_3));


                // Weapons Tier 2
                dic.Add(Type.Pistol_Tier2,
                    new TypeInfo(new GoldCost(100_000), 2000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Pistol_2);
                        }));
                dic.Add(Type.Pistol_Tier3,
                    new TypeInfo(new GoldCost(200_000), 6000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Pistol_3);
                        }, Type.Pistol_Tier2));

                dic.Add(Type.Shotgun_Tier2,
                    new TypeInfo(new GoldCost(120_000), 2000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Shotgun_2);
                        }));
                dic.Add(Type.Shotgun_Tier3,
                    new TypeInfo(new GoldCost(240_000), 6000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Shotgun_3);
                        }, Type.Shotgun_Tier2));

                dic.Add(Type.Rifle_Tier2,
                    new TypeInfo(new GoldCost(150_000), 2000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Rifle_2);
                        }));
                dic.Add(Type.Rifle_Tier3,
                    new TypeInfo(new GoldCost(300_000), 6000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.Rifle_3);
                        }, Type.Rifle_Tier2));


                dic.Add(Type.AgilityTarget,
                    new TypeInfo(new GoldCost(100_000), 3000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.AgilityTarget);
                        }));

                dic.Add(Type.DuelShowdown,
                    new TypeInfo(new GoldCost(200_000), 5000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.DuelShowdown);
                        }));




                dic.Add(Type.ParkSize,
                    new TypeInfo(new GoldCost(100_000), 2000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ParkSize);
                        }));
                dic.Add(Type.ParkSize_2,
                    new TypeInfo(new GoldCost(300_000), 5000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ParkSize) + " 2";
                        }, Type.ParkSize));
                dic.Add(Type.ParkSize_3,
                    new TypeInfo(new GoldCost(400_000), 20000,
                        delegate () {
                            return BRT_Localization.GetString(BRT_Localization.Key.ParkSize) + " 3";
                        }, Type.ParkSize_2));

                typeInfoDic = dic;
            }



            /// <summary>
            /// Spent through Bank.TrySpendGoldCost when research starts and read by
            /// GetUnlockGoldCost.
            /// </summary>
            public GoldCost goldCost;
            /// <summary>
            /// Copied into each new Activity by TryBeginResearching; a loaded Activity uses its
            /// saved maximum instead of this value.
            /// </summary>
            public int progressTickMax;
            /// <summary>
            /// Checked by CanUnlock. When no prerequisites are passed, params yields an empty
            /// array, not null, so these entries reach CanUnlock's loop, which returns true for an
            /// empty array.
            /// </summary>
            public Type[] requiredPreviousResearchTypeArr;
            /// <summary>
            /// The constructor never sets this, so it stays false and CanUnlock requires every
            /// listed prerequisite unless the field is assigned after construction.
            /// </summary>
            public bool requiredResearchOr;
            /// <summary>
            /// Invoked on each GetNameString call, so the name comes from the localization lookup
            /// at the time of the call.
            /// </summary>
            private System.Func<string> getNameFunc;


            public TypeInfo(GoldCost goldCost, int progressTickMax, System.Func<string> getNameFunc, params Type[] requiredPreviousResearchTypeArr) {
                this.goldCost = goldCost;
                this.progressTickMax = progressTickMax;
                this.requiredPreviousResearchTypeArr = requiredPreviousResearchTypeArr;
                this.getNameFunc = getNameFunc;
            }

            /// <summary>
            /// Types with no case of their own, None and Arena_CTF_Small, fall to the default and
            /// get the small capture-the-flag icon.
            /// </summary>
            public static UnityEngine.Sprite GetSprite(Type type) {
                switch (type) {
                default: return Assets.i.researchIcons.s_Arena_CTF_Small;
                 
                case Type.Arena_CTF_Medium: return Assets.i.researchIcons.s_Arena_CTF_Medium;
                    case Type.Arena_CTF_Large: return Assets.i.researchIcons.s_Arena_CTF_Large;

                    case Type.Arena_TDM_Medium: return Assets.i.researchIcons.s_Arena_TDM_Medium;
                    case Type.Arena_TDM_Large: return Assets.i.researchIcons.s_Arena_TDM_Large;
                    case Type.Arena_Duel_Medium: return Assets.i.researchIcons.s_Arena_Duel_Medium;
                    case Type.Arena_BR_Medium: return Assets.i.researchIcons.s_Arena_BR_Medium;
                    case Type.Arena_BR_Large: return Assets.i.researchIcons.s_Arena_BR_Large;
                    
                    case Type.ResearchSpeed_2:  return Assets.i.researchIcons.ResearchSpeed_2;
                    case Type.ResearchSpeed_3: return Assets.i.researchIcons.ResearchSpeed_3;
                    case Type.ResearchSpeed_4: return Assets.i.researchIcons.ResearchSpeed_4;

                    case Type.Pistol_Tier2: return Assets.i.researchIcons.s_Pistol_2;
                    case Type.Pistol_Tier3: return Assets.i.researchIcons.s_Pistol_3;
                    case Type.Shotgun_Tier2: return Assets.i.researchIcons.s_Shotgun_2;
                    case Type.Shotgun_Tier3: return Assets.i.researchIcons.s_Shotgun_3;
                    case Type.Rifle_Tier2: return Assets.i.researchIcons.s_Rifle_2;
                    case Type.Rifle_Tier3: return Assets.i.researchIcons.s_Rifle_3;

                    case Type.AgilityTarget: return Assets.i.researchIcons.s_AgilityTarget;
                    case Type.DuelShowdown: return Assets.i.researchIcons.s_DuelShowdown;

                    case Type.ParkSize: return Assets.i.researchIcons.s_ParkSize;
                    case Type.ParkSize_2: return Assets.i.researchIcons.s_ParkSize_2;
                    case Type.ParkSize_3: return Assets.i.researchIcons.s_ParkSize_3;
                }
        	}

            public static string GetNameString(Type type) {
                // Indexing throws KeyNotFoundException for a Type that has no table entry.
                return typeInfoDic[type].getNameFunc();
            }

            public static TypeInfo GetTypeInfo(Type type) {
                return typeInfoDic[type];
            }
        }


        /// <summary>
        /// One running research: its Type, the ticks reached so far and the ticks needed. It calls
        /// back into the static Research state through IsUnlocked and ResearchComplete, so it works
        /// only after Init.
        /// </summary>
        private class Activity {
            /// <summary>
            /// Also stores progressTickMax, so a loaded activity keeps the maximum it started with
            /// even if the table value changes.
            /// </summary>
            [System.Serializable]
            private struct SaveObject {
                public Type researchType;
                public int progressTick;
                public int progressTickMax;
            }


            private Type researchType;
            private int progressTick;
            private int progressTickMax;


            public Activity(Type researchType, int progressTickMax) {
                this.researchType = researchType;
                this.progressTickMax = progressTickMax;
            }


            public event System.EventHandler OnProgressTick;
            public Type GetResearchType() {
                return researchType;
            }
            /// <summary>
            /// Adds one tick. Then each unlocked speed step adds one more when the updated count
            /// has that step's remainder mod 4, with the steps checked in order. With only
            /// ResearchSpeed_2, calls from 0 reach 1, 2, 3, 5; with all three, they reach 2, 3, 6,
            /// 7, 10.
            /// </summary>
            public void AddTick() {
                progressTick++;
                if (IsUnlocked(Type.ResearchSpeed_2) && progressTick % 4 == 0) {
                    progressTick++;
                }
                if (IsUnlocked(Type.ResearchSpeed_3) && progressTick % 4 == 2) {
                    progressTick++;
                }
                if (IsUnlocked(Type.ResearchSpeed_4) && progressTick % 4 == 1) {
                    progressTick++;
                }

                // Clamping keeps GetProgressTickNormalized at exactly 1. ResearchComplete then
                // nulls the active activity, so no later AddResearchActivityTick reaches this
                // instance.
                if (progressTick >= progressTickMax) { //Completed
                    progressTick = progressTickMax;
                    ResearchComplete(researchType);
                }
            }

            /// <summary>
            /// The 1f factor forces float division, so 1500 of 6000 gives 0.25 rather than 0.
            /// </summary>
            public float GetProgressTickNormalized() {
                return (progressTick * 1f / progressTickMax);
            }


            private SaveObject GetSaveObject() {
                return new SaveObject {
                    researchType = researchType,
                    progressTick = progressTick,
                    progressTickMax = progressTickMax,
                 };
            }
            public static string Save_Static(Activity activity) {
                return activity.Save();
            }
            public string Save() {
                return UnityEngine.JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// A null or empty string means nothing was active, which matches the string.Empty that
            /// Research.GetSaveObject writes in that case. progressTick is set after construction
            /// because the constructor takes only the type and the maximum.
            /// </summary>
            public static Activity Load_Static(string saveJson) {
                if(string.IsNullOrEmpty(saveJson)) {
                    return null;
                }
                SaveObject saveObject = UnityEngine.JsonUtility.FromJson<SaveObject>(saveJson);
                Activity activity = new Activity(saveObject.researchType, saveObject.progressTickMax);
                activity.progressTick = saveObject.progressTick;
                return activity;
            }
        }


        /// <summary>
        /// The single running research, or null when none is running. TryBeginResearching fills it
        /// only when it is null, and ResearchComplete and CleanUp clear it.
        /// </summary>
        private static Activity activeResearchActivity;

        /// <summary>
        /// Drops all subscribers and state; until Init runs again, IsUnlocked and the other readers
        /// of unlockedList throw NullReferenceException.
        /// </summary>
        public static void CleanUp() {
            OnResearchUnlocked_SubUnsub = null;
            OnResearchUnlocked = null;
            unlockedList = null;
            activeResearchActivity = null;
        }

        /// <summary>
        /// Init builds a fresh list and the event helper, then Load overwrites the list and the
        /// active activity from the save; Init repeats the CleanUp done here.
        /// </summary>
        public static void Init_Load(string save) {
            CleanUp();
            Init();
            Load(save);
        }

        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();
            unlockedList = new System.Collections.Generic.List<Type>();
            unlockedList.Add(Type.None);
        }


        /// <summary>
        /// Adds the type only once, so duplicates are skipped, but the event is raised on every
        /// call, repeats included.
        /// </summary>
        public static void UnlockResearch(Type type) {
            if (unlockedList.IndexOf(type) == -1) {
                unlockedList.Add(type);
            }
            if (OnResearchUnlocked != null) OnResearchUnlocked(type, System.EventArgs.Empty);
        }



        /// <summary>
        /// Goes through every Type, None included, and raises OnResearchUnlocked once for each.
        /// Cost, prerequisites and any active research are bypassed, and the active research keeps
        /// running.
        /// </summary>
        public static void UnlockEverything() {
            UnityEngine.Debug.Log("############ Research.UnlockEverything");
            foreach (Type type in System.Enum.GetValues(typeof(Type))) {
                UnlockResearch(type);
            }
        }

        public static UnityEngine.Sprite GetSprite(Type type) {
            return TypeInfo.GetSprite(type);
        }

        /// <summary>
        /// Also requires None, since it is one of the enum values; Init adds it.
        /// </summary>
        public static bool IsEverythingUnlocked() {
            foreach (Type type in System.Enum.GetValues(typeof(Type))) {
                if (!IsUnlocked(type)) {
                    return false;
                }
            }
            return true;
        }

        public static Type GetActiveResearchType() {
            if (HasActiveResearchActivity()) {
                return GetActiveResearchActivity().GetResearchType();
            } else {
                return Type.None;
            }
        }

        public static float GetActiveResearchProgress() {
            if (HasActiveResearchActivity()) {
                return GetActiveResearchActivity().GetProgressTickNormalized();
            } else {
                return 0f;
            }
        }

        /// <summary>
        /// Does nothing when no research is active. Otherwise it starts a repeating call that adds
        /// one tick per run through AddTick, so speed bonuses and completion work as they do for
        /// normal ticks. The stop condition becomes true once ResearchComplete or CleanUp clears
        /// the activity.
        /// </summary>
        public static void InstantlyCompleteResearch() {
            if (activeResearchActivity != null) {
                // Something being researched
                CodeMonkey.Utils.FunctionPeriodic.Create(
                    delegate () {
                        if(activeResearchActivity != null && activeResearchActivity.GetProgressTickNormalized() < 1f) {
                            activeResearchActivity.AddTick();
                        }
                    },
                    delegate () {
                        return activeResearchActivity == null;
                    },
                    0.03f);
            }
        }

        /// <summary>
        /// Starts only when nothing is running and the type is still locked; gold is tried only
        /// after both checks pass, so a refused call spends nothing. Prerequisites are not checked
        /// here, because CanUnlock is a separate call. A new activity starts at tick 0 with the
        /// table's progressTickMax.
        /// </summary>
        public static bool TryBeginResearching(Type type) {
            if (!HasActiveResearchActivity() && !IsUnlocked(type)) {
                // Something not being researched already
                if (Bank.TrySpendGoldCost(GetUnlockGoldCost(type))) {
                    // Has Gold
                    UnityEngine.Debug.Log("Research.BeginResearching: " + type);
                    activeResearchActivity = new Activity(type, TypeInfo.GetTypeInfo(type).progressTickMax);
                    return true;
                } else {
                    // Doesn't have Gold
                }
            } else {
                // Already researching or already unlocked
            }
            return false;
        }

        public static bool HasActiveResearchActivity() {
            return activeResearchActivity != null;
        }


        private static Activity GetActiveResearchActivity() {
            return activeResearchActivity;
        }
        /// <summary>
        /// With no active research this does nothing.
        /// </summary>
        public static void AddResearchActivityTick() {
            if (GetActiveResearchActivity() != null) {
                GetActiveResearchActivity().AddTick();
            }
        }

        /// <summary>
        /// The slot is cleared before UnlockResearch raises the event, so handlers see no active
        /// research and can begin the next one.
        /// </summary>
        private static void ResearchComplete(Type type) {
            activeResearchActivity = null;
            UnlockResearch(type);
        }

        public static bool IsUnlocked(Type type) {
            return unlockedList.Contains(type);
        }

        public static GoldCost GetUnlockGoldCost(Type type) {
            GoldCost goldCost = TypeInfo.GetTypeInfo(type).goldCost;
            return goldCost;
        }


        /// <summary>
        /// Example: Arena_TDM_Large lists Arena_TDM_Medium, and with requiredResearchOr false every
        /// listed type must be unlocked, so the result is true only once Arena_TDM_Medium is. With
        /// requiredResearchOr true, one unlocked entry is enough and an empty array gives false.
        /// </summary>
        public static bool CanUnlock(Type type) {
            Type[] requiredPreviousResearchTypeArr = TypeInfo.GetTypeInfo(type).requiredPreviousResearchTypeArr;
            if (requiredPreviousResearchTypeArr == null) {
                // No previous Research required
                return true;
            }
            if (TypeInfo.GetTypeInfo(type).requiredResearchOr) {
                // Just one needs to be unlocked
                foreach (Type previousType in requiredPreviousResearchTypeArr) {
                    if (IsUnlocked(previousType)) {
                        // OR
                        return true;
                    }
                }
                return false;
            } else {
                // All need to be unlocked
                foreach (Type previousType in requiredPreviousResearchTypeArr) {
                    if (!IsUnlocked(previousType)) {
                        return false;
                    }
                }
                return true;
            }
        }


        // Save
        [System.Serializable]
        private struct SaveObject {
            /// <summary>
            /// The live list is assigned, not copied; Save serializes it right away.
            /// </summary>
            public System.Collections.Generic.List<Type> unlockedList;
            /// <summary>
            /// The Activity's own JSON nested as a string, or string.Empty when nothing is running.
            /// </summary>
            public string activeResearchActivitySave;
        }

        private static SaveObject GetSaveObject() {
            return new SaveObject {
                unlockedList = unlockedList,
                activeResearchActivitySave = (activeResearchActivity != null ? Activity.Save_Static(activeResearchActivity) : string.Empty),
            };
        }
        public static string Save() {
            return UnityEngine.JsonUtility.ToJson(GetSaveObject());
        }
        /// <summary>
        /// Replaces state without calling Init, so the event helper and subscribers stay as they
        /// were; Init_Load sets them up first. Loaded unlocks raise no OnResearchUnlocked.
        /// </summary>
        public static void Load(string saveJson) {
            SaveObject saveObject = UnityEngine.JsonUtility.FromJson<SaveObject>(saveJson);
            unlockedList = saveObject.unlockedList;
            activeResearchActivity = Activity.Load_Static(saveObject.activeResearchActivitySave);
        }
    }
}
