/*
 * Extends NinjaTycoon with per-type arithmetic, spending checks and saving for ResourceAmount,
 * plus the static registry, recruiting and world-object factory side of Ninja. A ResourceAmount is
 * either a single type and amount or an array of them (resourceAmountArr), and the operators
 * rebuild results from GetNormalizedList as array-form values. For Ninja, Init clears static
 * state, builds the sub/unsub wrappers and collections, and fills a pool of four recruit
 * candidates. Load then rebuilds instanceList through the private string constructor, which writes
 * into ninjaObjectDic, so Init must run before Load. Recruiting checks the ninja cap, the
 * candidate pool and the cost, then spends, recruits and replaces the pool.
 */
using Rewired;
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using CodeMonkey.Utils;

public static partial class NinjaTycoon {
    
    public partial struct ResourceAmount {

        /// <summary>
        /// Hands each normalized entry to the callback, one call per entry, so the caller decides
        /// how removal happens; this method never touches resourceDic itself.
        /// </summary>
        public void RemoveResource(Action<Resource.Type, int> RemoveResourceFunc) {
            foreach(ResourceAmount resourceAmount in GetNormalizedList()) {
                RemoveResourceFunc(resourceAmount.resourceType, resourceAmount.amount);
            }
        }
        /// <summary>
        /// Same pattern as RemoveResource, passing each normalized entry to the adding callback.
        /// </summary>
        public void AddResource(Action<Resource.Type, int> AddResourceFunc) {
            foreach(ResourceAmount resourceAmount in GetNormalizedList()) {
                AddResourceFunc(resourceAmount.resourceType, resourceAmount.amount);
            }
        }

        /// <summary>
        /// All-or-nothing spend. The single form delegates to TryRemoveResource; the array form
        /// checks every entry before removing any, so one short entry leaves nothing deducted.
        /// Example: {Gold 10, Wood 5} against Gold 20 and Wood 3 fails on Wood and returns false
        /// with Gold still at 20.
        /// </summary>
        public bool TrySpendResource() {
            // A null array marks the single form, where resourceType and amount hold the only
            // pair.
            if (resourceAmountArr == null) {
                return TryRemoveResource(resourceType, amount);
            } else {
                bool canSpendResource = true;
                // First pass only checks. resourceDic is read with the indexer, so a type with no
                // dictionary entry throws KeyNotFoundException rather than returning false.
                foreach(ResourceAmount resourceAmount in resourceAmountArr) {
                    if(!resourceDic[resourceAmount.resourceType].HasAmount(resourceAmount.amount)) {
                        canSpendResource = false;
                        break;
                    }
                }
                if(canSpendResource) {
                    // Second pass runs only after every check passed.
                    foreach(ResourceAmount resourceAmount in resourceAmountArr) {
                        NinjaTycoon.RemoveResource(resourceAmount.resourceType, resourceAmount.amount);
                    }
                    return true;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Uses the same tests as TrySpendResource without removing anything, so a true result here
        /// matches what TrySpendResource would accept at that moment.
        /// </summary>
        public bool CanSpendResource() {
            if (resourceAmountArr == null) {
                return resourceDic[resourceType].HasAmount(amount);
            } else {
                bool canSpendResource = true;
                foreach(ResourceAmount resourceAmount in resourceAmountArr) {
                    if(!resourceDic[resourceAmount.resourceType].HasAmount(resourceAmount.amount)) {
                        canSpendResource = false;
                        break;
                    }
                }
                return canSpendResource;
            }
        }

        /// <summary>
        /// Merges per type: copies r1's normalized entries, then adds each r2 amount to the first
        /// entry of the same type or appends it when none exists. Example: {Gold 10} + {Gold 5,
        /// Wood 3} gives {Gold 15, Wood 3}. The result is always in array form.
        /// </summary>
        public static ResourceAmount operator +(ResourceAmount r1, ResourceAmount r2) {
            List<ResourceAmount> resourceAmountList = new List<ResourceAmount>();
            foreach(ResourceAmount resourceAmount in r1.GetNormalizedList()) {
                resourceAmountList.Add(resourceAmount);
            }
            List<ResourceAmount> workingRes2ResourceAmountList = r2.GetNormalizedList();
            foreach(ResourceAmount resourceAmount in workingRes2ResourceAmountList) {
                bool addedAmount = false;
                for(int i = 0; i < resourceAmountList.Count; i++) {
                    if(resourceAmountList[i].resourceType == resourceAmount.resourceType) {
                        resourceAmountList[i] = new ResourceAmount(resourceAmountList[i].resourceType, resourceAmountList[i].amount + resourceAmount.amount);
                        addedAmount = true;
                        break;
                    }
                }
                if(!addedAmount) {
                    resourceAmountList.Add(resourceAmount);
                }
            }
            return new ResourceAmount(resourceAmountList.ToArray());
        }
        /// <summary>
        /// Subtracts per type starting from a copy of r1's normalized entries. Example: {Gold 10,
        /// Wood 2} - {Gold 3, Wood 5} gives {Gold 7, Wood 0}.
        /// </summary>
        public static ResourceAmount operator -(ResourceAmount r1, ResourceAmount r2) {
            List<ResourceAmount> resourceAmountList = new List<ResourceAmount>();
            foreach(ResourceAmount resourceAmount in r1.GetNormalizedList()) {
                resourceAmountList.Add(resourceAmount);
            }
            List<ResourceAmount> workingRes2ResourceAmountList = r2.GetNormalizedList();
            foreach(ResourceAmount resourceAmount in workingRes2ResourceAmountList) {
                bool addedAmount = false;
                for(int i = 0; i < resourceAmountList.Count; i++) {
                    if(resourceAmountList[i].resourceType == resourceAmount.resourceType) {
                        int totalResource = resourceAmountList[i].amount - resourceAmount.amount;
                        // Amounts for a matching type never go below zero.
                        if(totalResource < 0) totalResource = 0;
                        resourceAmountList[i] = new ResourceAmount(resourceAmountList[i].resourceType, totalResource);
                        addedAmount = true;
                        break;
                    }
                }
                if(!addedAmount) {
                    resourceAmountList.Add(resourceAmount);
                }
            }
            return new ResourceAmount(resourceAmountList.ToArray());
        }
        /// <summary>
        /// Scales every normalized entry by an integer, e.g. {Gold 50} * 3 gives {Gold 150}.
        /// </summary>
        public static ResourceAmount operator *(ResourceAmount r1, int multiply) {
            List<ResourceAmount> resourceAmountList = new List<ResourceAmount>();
            foreach(ResourceAmount resourceAmount in r1.GetNormalizedList()) {
                resourceAmountList.Add(new ResourceAmount(resourceAmount.resourceType, resourceAmount.amount * multiply));
            }
            return new ResourceAmount(resourceAmountList.ToArray());
        }
        /// <summary>
        /// Scales each entry and rounds with Mathf.RoundToInt, which sends .5 to the even
        /// neighbour: {Gold 25} * 0.5f is 12.5 and becomes 12, while {Gold 35} * 0.5f becomes 18.
        /// GetNextNinjaCost uses this overload for its discount.
        /// </summary>
        public static ResourceAmount operator *(ResourceAmount r1, float multiply) {
            List<ResourceAmount> resourceAmountList = new List<ResourceAmount>();
            foreach(ResourceAmount resourceAmount in r1.GetNormalizedList()) {
                resourceAmountList.Add(new ResourceAmount(resourceAmount.resourceType, Mathf.RoundToInt(resourceAmount.amount * multiply)));
            }
            return new ResourceAmount(resourceAmountList.ToArray());
        }
        /// <summary>
        /// Static form of Save, usable as a delegate when saving collections of ResourceAmount.
        /// </summary>
        public static string Save_Static(ResourceAmount single) => single.Save();
        /// <summary>
        /// Writes the type as an enum int string, the amount, and the nested array under the
        /// "#RESOURCEAMOUNTARR#" tag, wrapped in "RESOURCEAMOUNT" endpoints. Load hands the whole
        /// string to the string constructor, so this field order and these tags make up the save
        /// format.
        /// </summary>
        public string Save() {
            string[] content = new string[] { 
                MyUtils.SaveEnumAsStringInt(resourceType),
                "" + amount, 
                MyUtils.Save_Array(resourceAmountArr, delegate (ResourceAmount resourceAmount) {
                    // Nested entries are saved with this same method, each producing its own
                    // endpoint-wrapped string.
                    return resourceAmount.Save();
                }, "#RESOURCEAMOUNTARR#")
            };
            return MyUtils.SaveStringWithEndpoints(content, "RESOURCEAMOUNT");
        }
        /// <summary>
        /// Parsing is done entirely by the string constructor.
        /// </summary>
        public static ResourceAmount Load(string save) => new ResourceAmount(save);
    }

    public partial class Ninja {
        
        // START OF STATIC DECLARATION

        // START OF SUBUNSUB DECLARATION
        public static event EventHandler OnNewNinjaRecruit;
        public static event EventHandler OnExpiredNinjaRecruit;
        public static event EventHandler OnRecruitNinja;
        /// <summary>
        /// The SubUnsub fields wrap the add and remove of the matching static event so other code
        /// can hold subscribe and unsubscribe as an object; four events get one, built in
        /// InitSubUnsub_Static.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnRecruitNinja_SubUnsub;
        public static event EventHandler OnAnyNinjaChangeState;
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyNinjaChangeState_SubUnsub;
        public static event EventHandler OnAnyNinjaInjured;
        public static event EventHandler OnAnyNinjaDead;
        public static event EventHandler OnAnyNinjaFired;
        public static event EventHandler OnAnyNinjaSentToRegion;
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyNinjaSentToRegion_SubUnsub;
        public static event EventHandler OnAnyNinjaSentToReinforcements;
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyNinjaSentToReinforcements_SubUnsub;
        public static event EventHandler OnAnyNinjaLevelChanged;
        public static event EventHandler OnAnyNinjaSpecialized;

        /// <summary>
        /// Drops the listed static event subscribers and sets the registry collections to null so
        /// nothing from an earlier session stays attached. Init calls it first and then rebuilds
        /// the collections, so the collections must not be used between CleanUp and Init.
        /// </summary>
        public static void CleanUp() {
            OnRecruitNinja_SubUnsub = null;
            OnAnyNinjaChangeState_SubUnsub = null;

            OnNewNinjaRecruit = null;
            OnExpiredNinjaRecruit = null;
            OnRecruitNinja = null;
            OnAnyNinjaChangeState = null;
            OnAnyNinjaInjured = null;
            OnAnyNinjaDead = null;
            OnAnyNinjaFired = null;
            OnAnyNinjaSentToRegion = null;
            OnAnyNinjaSentToReinforcements = null;
            OnAnyNinjaLevelChanged = null;
            OnAnyNinjaSpecialized = null;
            ninjaObjectDic = null;
            instanceList = null;
            recruitNinjaList = null;
        }

        /// <summary>
        /// Builds the four wrappers; Init calls it after CleanUp, which nulls two of them.
        /// </summary>
        private static void InitSubUnsub_Static() {
            OnRecruitNinja_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler((EventHandler h) => { OnRecruitNinja += h; }, (EventHandler h) => { OnRecruitNinja -= h; });
            OnAnyNinjaChangeState_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler((EventHandler h) => { OnAnyNinjaChangeState += h; }, (EventHandler h) => { OnAnyNinjaChangeState -= h; });
            OnAnyNinjaSentToRegion_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler((EventHandler h) => { OnAnyNinjaSentToRegion += h; }, (EventHandler h) => { OnAnyNinjaSentToRegion -= h; });
            OnAnyNinjaSentToReinforcements_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler((EventHandler h) => { OnAnyNinjaSentToReinforcements += h; }, (EventHandler h) => { OnAnyNinjaSentToReinforcements -= h; });
        }
        // END OF SUBUNSUB DECLARATION

        public static Dictionary<Ninja, V_ObjectLogic_NinjaTycoon_Ninja> ninjaObjectDic;
        /// <summary>
        /// Recruited ninjas; every GetNinjaList query below filters this list, and Save writes only
        /// this list.
        /// </summary>
        public static List<Ninja> instanceList;

        /// <summary>
        /// Candidates offered in the recruit window; replaced wholesale by GenerateRecruitNinjaList
        /// and not saved.
        /// </summary>
        public static List<Ninja> recruitNinjaList;
        public static List<string> steamFriendsNameList;

        /// <summary>
        /// Per-instance wrappers, set up by InitSubUnsub, which both constructors call first.
        /// </summary>
        public MyUtils.EventHandlerClass.SubUnsubHandler OnStateChange_SubUnsub;
        public MyUtils.EventHandlerClass.SubUnsubHandler OnSkillTrainingIncrease_SubUnsub;
        public MyUtils.EventHandlerClass.SubUnsubHandler OnEquipChange_SubUnsub;
        public MyUtils.EventHandlerClass.SubUnsubHandler OnInjuryHealed_SubUnsub;
        public MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler OnInjuryProgress_SubUnsub;
        public MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler OnMissionProgress_SubUnsub;
        public MyUtils.EventHandlerGenericClass<OnProgressEventArgs>.SubUnsubHandler OnSkillTrainingProgress_SubUnsub;

        /// <summary>
        /// The load constructor assigns this only when the saved state places the ninja in the
        /// level.
        /// </summary>
        public INinja iNinja;
        private State state;
        private NinjaActivity activeActivity;
        private NinjaSprite ninjaSprite;
        public string name;
        public V_ObjectInfo_NinjaTycoon_Building house;
        public Skill skillStealth;
        public Skill skillAttack;
        public Skill skillSupport;
        public Skill skillAgility;

        /// <summary>
        /// A fresh ninja starts Idle with a random name and sprite and all four skills at level 0
        /// with no equipment, then one random skill is raised to Mathf.RoundToInt(17.5f), which is
        /// 18 because .5 rounds to the even neighbour.
        /// </summary>
        public Ninja() {
            InitSubUnsub();
            state = State.Idle;
            name = MyUtils.GetRandomNameNinja();
            ninjaSprite = NinjaSprite.Normal.CreateRandom();
            skillStealth = new Skill() { ninja = this, type = Skill.Type.Stealth, level = 0, equip = Equip.None };
            skillAttack = new Skill() { ninja = this, type = Skill.Type.Attack, level = 0, equip = Equip.None };
            skillSupport = new Skill() { ninja = this, type = Skill.Type.Support, level = 0, equip = Equip.None };
            skillAgility = new Skill() { ninja = this, type = Skill.Type.Agility, level = 0, equip = Equip.None };
            // The int overload of Random.Range excludes its maximum, so the values are 0 to 3 and
            // default shares case 0.
            switch (UnityEngine.Random.Range(0, 4)) {
                case 0:
                default:
                    skillStealth.level = Mathf.RoundToInt(17.5f);
                    break;
                case 1:
                    skillAttack.level = Mathf.RoundToInt(17.5f);
                    break;
                case 2:
                    skillSupport.level = Mathf.RoundToInt(17.5f);
                    break;
                case 3:
                    skillAgility.level = Mathf.RoundToInt(17.5f);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds a ninja from a "NINJASINGLE" string whose indexes are state, name, house id,
        /// position, four skills, injury or mission data and sprite. The state starts as Idle, and
        /// the saved state is restored inside the LoadLinkReferences callback along with the house.
        /// </summary>
        private Ninja(string save) {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJASINGLE");
            InitSubUnsub();
            State savedState = MyUtils.GetEnumFromStringInt<State>(content[0]);
            state = State.Idle;
            name = content[1];
            house = null;
            activeActivity = null;
            // Makes index 9 readable so the sprite read below does not go out of range when the
            // save has fewer entries.
            MyUtils.StringArrPushIfIndex(9, ref content, string.Empty);
            ninjaSprite = NinjaSprite.Load(content[9]);
            // Only these states get a world object; Captured, Dead, Fired and Region ninjas stay
            // without one, so GetLogicNinja has no entry for them.
            bool isInLevel = savedState == State.Idle || savedState == State.Injured || savedState == State.Inspiring || savedState == State.Mission || savedState == State.Raid_Hide || savedState == State.Raid_Tower || savedState == State.Training;
            if (isInLevel) {
                // Writing into ninjaObjectDic requires Init to have created it before Load runs.
                V_ObjectLogic_NinjaTycoon_Ninja logicNinja = CreateNinja(this).GetLogic<V_ObjectLogic_NinjaTycoon_Ninja>();
                ninjaObjectDic[this] = logicNinja;
                iNinja = new INinja_Class(this, logicNinja);
                iNinja.TeleportTo(MyUtils.Load_Vector3(content[3]));
                // The same saved position is applied again 0.1 seconds later through
                // FunctionTimer.
                FunctionTimer.Create(() => {
                    iNinja.TeleportTo(MyUtils.Load_Vector3(content[3]));
                }, 0.1f);
            }
            // Skills are replaced with the saved ones before SubscribeToAllSkillLevelChanged, so
            // the subscription hooks the loaded objects.
            skillStealth = Skill.Load_Single(content[4]);
            skillAttack = Skill.Load_Single(content[5]);
            skillSupport = Skill.Load_Single(content[6]);
            skillAgility = Skill.Load_Single(content[7]);
            SubscribeToAllSkillLevelChanged();
            // Runs later, when LoadLinkReferences is invoked; content and savedState are captured
            // for that moment.
            LoadLinkReferences += () => {
                house = V_ObjectInfo_NinjaTycoon_Building.LoadId(int.Parse(content[2]));
                // Injured reloads its injury data; Captured, Dead, Fired and Region just take back
                // their state; Mission moves to the mission position and reloads the mission, with
                // iNinja set because Mission counts as in level. Other states stay Idle.
                switch (savedState) {
                    case State.Injured:
                        LoadInjured(content[8]);
                        break;
                    case State.Captured:
                    case State.Dead:
                    case State.Fired:
                    case State.Region:
                        state = savedState;
                        break;
                    case State.Mission:
                        if (content[8] != string.Empty) {
                            iNinja.GoToMissionPosition();
                            LoadMission(content[8]);
                        } else {
                            Debug.Log("####### Ninja Mission Save Bugged! " + content[8]);
                        }
                        break;
                }
            };
        }
        
        /// <summary>
        /// CleanUp comes first so the SubUnsub wrappers and collections built next replace any
        /// earlier ones.
        /// </summary>
        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();
            ninjaObjectDic = new Dictionary<Ninja, V_ObjectLogic_NinjaTycoon_Ninja>();
            instanceList = new List<Ninja>();
            GenerateRecruitNinjaList();
        }

        /// <summary>
        /// Always replaces the pool with four new candidates, so any candidates not picked are
        /// discarded.
        /// </summary>
        private static void GenerateRecruitNinjaList() {
            recruitNinjaList = new List<Ninja>();
            recruitNinjaList.Add(GetNewNinja());
            recruitNinjaList.Add(GetNewNinja());
            recruitNinjaList.Add(GetNewNinja());
            recruitNinjaList.Add(GetNewNinja());
        }

        public static void FirstUpdate_Load(string save) => Load(save);
        /// <summary>
        /// Saves only recruited ninjas under "#NINJALIST#" inside "NINJA" endpoints; the recruit
        /// pool comes from Init instead.
        /// </summary>
        public static string Save() {
            string[] content = new string[] {
                MyUtils.Save_List(instanceList, (Ninja single) => Save_Single_Static(single), "#NINJALIST#")
            };
            return MyUtils.SaveStringWithEndpoints(content, "NINJA");
        }
        /// <summary>
        /// An empty parse is replaced by one empty entry so content[0] can be read, and Load_List
        /// then receives an empty string.
        /// </summary>
        public static void Load(string save) {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJA");
            if(content.Length == 0) {
                content = new string[] { string.Empty };
            }
            instanceList = MyUtils.Load_List(content[0], (string single) => Load_Single(single), "#NINJALIST#");
        }

        /// <summary>
        /// Uses the indexer, so a ninja with no world object entry throws KeyNotFoundException.
        /// </summary>
        public static V_ObjectLogic_NinjaTycoon_Ninja GetLogicNinja(Ninja ninja) => ninjaObjectDic[ninja];

        /// <summary>
        /// Adds one candidate and raises OnNewNinjaRecruit with the new ninja as sender.
        /// </summary>
        public static void GenerateNinjaRecruit() {
            Ninja ninja = GetNewNinja();
            recruitNinjaList.Add(ninja);
            if(OnNewNinjaRecruit != null) OnNewNinjaRecruit(ninja, EventArgs.Empty);
        }

        /// <summary>
        /// Removes a random candidate and passes it as sender. The pool must not be empty, since
        /// Random.Range(0, 0) returns 0 and indexing an empty list throws.
        /// </summary>
        public static void ExpireNinjaRecruit() {
            Ninja ninja = recruitNinjaList[UnityEngine.Random.Range(0, recruitNinjaList.Count)];
            recruitNinjaList.Remove(ninja);
            if(OnExpiredNinjaRecruit != null) OnExpiredNinjaRecruit(ninja, EventArgs.Empty);
        }

        /// <summary>
        /// Collects names from recruited ninjas and candidates alike; repeated names are kept.
        /// </summary>
        public static List<string> GetNamesInUseList() {
            List<string> namesInUse = new List<string>();
            foreach (Ninja ninja in instanceList) {
                namesInUse.Add(ninja.name);
            }
            foreach (Ninja ninja in recruitNinjaList) {
                namesInUse.Add(ninja.name);
            }
            return namesInUse;
        }

        public static Ninja GetNewNinja() {
            Ninja ninja = new Ninja();
            return ninja;
        }

        /// <summary>
        /// Each ratio is scaled by 70 and rounded, e.g. 0.5 gives 35 and 0.25 gives 17.5, which
        /// rounds to 18. The initializer sets all four levels after the constructor runs, so the
        /// constructor's random raise to 18 is overwritten.
        /// </summary>
        public static Ninja GetNewNinja(float ratioStealth, float ratioAttack, float ratioSupport, float ratioAgility) {
            return new Ninja() { 
                skillStealth = { level = Mathf.RoundToInt(ratioStealth * 70f) },
                skillAttack = { level = Mathf.RoundToInt(ratioAttack*70f) },
                skillSupport = { level = Mathf.RoundToInt(ratioSupport*70f) },
                skillAgility = { level = Mathf.RoundToInt(ratioAgility*70f) }
            };
        }

        /// <summary>
        /// Skips Dead, Fired and Region ninjas, so Captured ninjas are still counted as in the
        /// level.
        /// </summary>
        public static List<Ninja> GetNinjaListInLevel() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.state == State.Dead || ninja.state == State.Fired || ninja.state == State.Region) continue;
                ninjaList.Add(ninja);
            }
            return ninjaList;
        }

        public static List<Ninja> GetNinjaListIdle() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsIdle()) ninjaList.Add(ninja);
            }
            return ninjaList;
        }

        public static List<Ninja> GetNinjaListAvailableForMission() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsAvailableForMission()) ninjaList.Add(ninja);
            }
            return ninjaList;
        }

        /// <summary>
        /// Excludes ninjas whose basic training is maxed, even if they are otherwise free to train.
        /// </summary>
        public static List<Ninja> GetNinjaListAvailableForTraining() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsAvailableForTraining() && !ninja.IsTrainingMaxed(SkillTrainer.Type.Basic)) ninjaList.Add(ninja);
            }
            return ninjaList;
        }
        /// <summary>
        /// Union of the four per-type lists with no duplicates, ordered by the first type each
        /// ninja qualifies for: Stealth, then Attack, Support and Agility.
        /// </summary>
        public static List<Ninja> GetNinjaListAvailableForTrainingSpecialization() {
            List<Ninja> ninjaList = new List<Ninja>();
            ninjaList.AddRange(GetNinjaListAvailableForSpecializing(Skill.Type.Stealth));
            foreach(Ninja ninja in GetNinjaListAvailableForSpecializing(Skill.Type.Attack)) {
                if(!ninjaList.Contains(ninja)) ninjaList.Add(ninja);
            }
            foreach(Ninja ninja in GetNinjaListAvailableForSpecializing(Skill.Type.Support)) {
                if(!ninjaList.Contains(ninja)) ninjaList.Add(ninja);
            }
            foreach(Ninja ninja in GetNinjaListAvailableForSpecializing(Skill.Type.Agility)) {
                if(!ninjaList.Contains(ninja)) ninjaList.Add(ninja);
            }
            return ninjaList;
        }
        /// <summary>
        /// A ninja qualifies when free to train, not maxed in specialization training for that
        /// type, and allowed to specialize in it.
        /// </summary>
        public static List<Ninja> GetNinjaListAvailableForSpecializing(Skill.Type skillType) {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsAvailableForTraining() && !ninja.IsSkillTrainingMaxed(SkillTrainer.Type.Spec, skillType) && ninja.CanSpecialize(skillType)) ninjaList.Add(ninja);
            }
            return ninjaList;
        }

        public static List<Ninja> GetNinjaListAvailableForRegion() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsAvailableForRegion()) ninjaList.Add(ninja);
            }
            return ninjaList;
        }

        /// <summary>
        /// Adds a ninja once if it is specialized in any listed type; an empty type list gives an
        /// empty result.
        /// </summary>
        public static List<Ninja> GetNinjaListAvailableForRegion(List<Skill.Type> specSkillTypeList) {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach (Ninja ninja in instanceList) {
                if(ninja.IsAvailableForRegion()) {
                    foreach (Skill.Type specSkillType in specSkillTypeList) {
                        if(!ninjaList.Contains(ninja) && ninja.IsSpecialized(specSkillType)) {
                            ninjaList.Add(ninja);
                        }
                    }
                }
            }
            return ninjaList;
        }

        public static List<Ninja> GetInjuredNinjaList() {
            List<Ninja> ninjaList = new List<Ninja>();
            foreach(Ninja ninja in instanceList) {
                if(ninja.IsInjured()) ninjaList.Add(ninja);
            }
            return ninjaList;
        }
        
        /// <summary>
        /// Cost is NINJA_COST plus NINJA_COST_INCREASE times the current count, minus that total
        /// times the inspire bonus. Example with a base of Gold 100, an increase of Gold 50, two
        /// ninjas and a 0.1 bonus: 100 + 100 = 200, the discount is 20, giving 180.
        /// </summary>
        public static ResourceAmount GetNextNinjaCost() {
            ResourceAmount resourceCost = NINJA_COST + NINJA_COST_INCREASE * GetAmountNinja();
            resourceCost -= resourceCost * V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.GetBonusEffect(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.Bonus.CheaperCosts);
            return resourceCost;
        }
        public static int GetNextNinjaCostGoldAmount() => GetNextNinjaCost().GetAmount(Resource.Type.Gold);

        /// <summary>
        /// Shows the window only when below the cap, with candidates and enough resources, and
        /// returns true as soon as it is shown, not when someone is recruited. The cost is captured
        /// now, and the pick callback spends it through TrySpendResource, which checks again, so a
        /// pick after resources drop does nothing.
        /// </summary>
        public static bool TryShowRecruitNinjaWindow(V_ObjectInfo_NinjaTycoon_Building ninjaHouse) {
            ResourceAmount totalCost = GetNextNinjaCost();

            if(GetAmountNinja() < GetAmountMaxNinja() && recruitNinjaList.Count > 0 && CanSpendResource(totalCost)) {
                V_Window_NinjaTycoon_RecruitNinja.Show(recruitNinjaList, delegate(Ninja ninja) {
                    if(TrySpendResource(totalCost)) {
                        Sound_Manager.PlaySound(Sound_Manager.Sound.NinjaRecruit, default(Vector3));
                        ninja.Recruit(ninjaHouse);
                        // A successful recruit always replaces the whole pool with four new
                        // candidates.
                        GenerateRecruitNinjaList();
                    }
                });
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Scales a zero per-ninja wage by the count, so the result is 0 for any count.
        /// </summary>
        public static int GetNinjaWageCostGold() => 0 * GetAmountNinja();

        // Get sprites

        public static UnityEngine.Color GetNinjaColor() => ninjaColor;

        public static Sprite GetNinjaSprite() => SpriteHolder.instance.s_Worker;

        /// <summary>
        /// Builds a display-only copy of the ninja far off at x 2000 for thumbnails, with
        /// transform, body, skeleton and animation. The body texture follows the ninja through
        /// OnChangedNinjaSprite, with a null check on the object.
        /// </summary>
        public static V_Object CreateNinjaCameraObject(Ninja ninja) {
            V_Object unitObject = V_Object.CreateObject(V_Main.UpdateType.Unpaused);
            Transform goMain = UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfV_Unit_NinjaTycoon, new Vector3(2000f, 0f, thumbnailPositionZ), Quaternion.identity);
            // Each call moves the next thumbnail 0.2 further along z, so successive copies never
            // share a depth.
            thumbnailPositionZ += 0.2f;
            V_IObjectTransform m_IObjectTransform = new V_ObjectTransform(goMain);
            unitObject.AddRelatedObject(m_IObjectTransform);

            V_IObjectTransformBody m_objectTransformBody = new V_ObjectTransformBody(goMain.Find("Body"), NinjaTycoonInspectorContainer.i.m_Ninja);
            unitObject.AddRelatedObject(m_objectTransformBody);

            unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
            ninja.OnChangedNinjaSprite += delegate(object sender, EventArgs e) {
                if(unitObject == null) return;
                unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
            };
            // The skeleton reaches the body through its position conversion and mesh setter, and
            // the updater logic added next keeps it running.
            V_AnimationSystem.V_UnitSkeleton m_UnitSkeleton = new V_AnimationSystem.V_UnitSkeleton(1f, new V_AnimationSystem.V_UnitSkeleton.DelConvertLocalPositionToWorldPosition(m_objectTransformBody.ConvertBodyLocalPositionToWorldPosition), new Action<Mesh>(m_objectTransformBody.SetBodyMesh));
            unitObject.AddRelatedObject(m_UnitSkeleton);
            unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(m_UnitSkeleton));

            V_AnimationSystem.V_UnitAnimation m_ObjectUnitAnimation = new V_AnimationSystem.V_UnitAnimation(m_UnitSkeleton);
            unitObject.AddRelatedObject(m_ObjectUnitAnimation);

            return unitObject;
        }

        /// <summary>
        /// Picks a random spawn x from 490 to 524, since the int Range excludes 35, at y -20.
        /// </summary>
        private static V_Object CreateNinja(Ninja ninja) => CreateNinja(ninja, new Vector3(525 + UnityEngine.Random.Range(-35, 35), -20f));


            /// <summary>
            /// Creates the world unit from the shared basic-unit setup, keeps its texture in step
            /// with the ninja's sprite, attaches the ninja logic and a thumbnail, and adds a 128 by
            /// 128 camera named "NinjaCamera" on its transform.
            /// </summary>
            private static V_Object CreateNinja(Ninja ninja, Vector3 position) {
            V_Object vObject = CreateBasicUnit(position, Team.GetGood(), 30f, 100, NinjaTycoonInspectorContainer.i.m_Ninja, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Walk"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"));
            vObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
            ninja.OnChangedNinjaSprite += delegate(object sender, EventArgs e) {
                if(vObject == null) return;
                vObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = ninja.GetNinjaSpriteTexture();
            };
            // Ties the ninja to the unit's walker, pathfinding and animation parts; the load
            // constructor stores this logic in ninjaObjectDic.
            V_ObjectLogic_NinjaTycoon_Ninja m_NinjaTycoon_Ninja = new V_ObjectLogic_NinjaTycoon_Ninja(vObject, vObject.GetLogic<V_ObjectWalkerAnimated>(), vObject.GetLogic<V_ObjectWalker_Pathfinding>(), vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), ninja);
            vObject.AddActiveLogic(m_NinjaTycoon_Ninja);
            V_ObjectLogic_UnitCamera m_ObjectLogic_UnitCamera = CreateThumbnailVisual(ninja);
            vObject.AddRelatedObject(m_ObjectLogic_UnitCamera);

            // The unit's own transform, which the camera below is attached to.
            Transform transforCienev= vObject.GetLogic<V_IObjectTransform>().GetTransform();

            Camera camera = V_ObjectLogic_UnitCamera.AddCamera(transforCienev, new Vector3(0f, 0f, 0f), 9f, 128, 128);
            camera.name = "NinjaCamera";

            return vObject;
        }
    }
}
