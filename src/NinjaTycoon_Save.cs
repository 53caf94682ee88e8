/*
 * Runs the periodic enemy raid and holds the ninja slots of each map region, all in static state
 * on the NinjaTycoon partial class. Raid hooks the time tick and starts a raid when the clock
 * reaches a scheduled tick. It spawns raider units sized to GetAmountNinja, counts kills and
 * damaged buildings, and ends the raid when the last raider is removed. It then schedules the next
 * raid from the current time. Regions must be created by SetupMapLevel before Load, because Load
 * only applies saved data to regions that already exist, matched by position. Both save strings
 * are bracketed by their own tag through MyUtils.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CodeMonkey.Utils;

public static partial class NinjaTycoon {


    public static partial class GoalSystem {

        /// <summary>
        /// The enum is private, so only GoalSystem code can name it. Its members run from None
        /// through the L1, L2 and L3 groups to Complete, so anything that relies on the members'
        /// integer values depends on this order.
        /// </summary>
        private enum Type {
            None,
            L1_1,
            L1_2,
            L1_3,
            L1_4,
            L1_5,
            L1_6,
            L1_7,
            L1_8,
            L1_9,
            L1_10,
            L1_11,
            L1_12,
            L1_13,
            L1_14,
            L1_15,
            L1_16,
            L1_17,
            L1_18,
            L1_19,
            L1_20,
            L1_21,
            L1_22,
            L1_23,
            L1_24,
            L1_25,
            L1_26,
            L1_27,
            L1_28,
            L1_29,
            L1_30,
            L2_0,
            L2_1,
            L2_2,
            L2_3,
            L2_4,
            L2_5,
            L2_6,
            L2_7,
            L2_8,
            L2_9,
            L2_10,
            L3_0,
            L3_1,
            L3_2,
            L3_3,
            L3_4,
            L3_5,
            L3_6,
            L3_7,
            Complete,
        }
    }


    /// <summary>
    /// Every field is static, so the game has one raid schedule and one raider list. Init must run
    /// before any tick reaches OnTimeTick, and Load can only overwrite the schedule that Init
    /// computed.
    /// </summary>
    public static class Raid {

        /// <summary>
        /// These wrap adding and removing a handler on OnRaidStart and OnRaidEnd as a delegate
        /// pair. InitSubUnsub_Static sets them and CleanUp nulls them.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnRaidStart_SubUnsub;
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnRaidEnd_SubUnsub;

        public static event EventHandler OnRaidStart;
        public static event EventHandler OnRaidEnd;
        /// <summary>
        /// OnIncomingRaidTrigger is raised on the single tick equal to nextRaidIncomingTick.
        /// OnRaiderKilled is raised with the dead raider as sender.
        /// </summary>
        public static event EventHandler OnIncomingRaidTrigger;
        public static event EventHandler OnRaiderKilled;

        /// <summary>
        /// damagedBuildingList is the same list instance the raid filled. StartRaid assigns a fresh
        /// list rather than clearing this one, so a handler may keep the reference.
        /// </summary>
        public class OnRaidEndEventArgs : EventArgs {
            public int enemyKillCount;
            public int enemySpawnAmount;
            public List<V_ObjectInfo_NinjaTycoon_Building> damagedBuildingList;
        }

        
        /// <summary>
        /// active is true from StartRaid until EndRaid. While it is true, OnTimeTick ignores the
        /// schedule and CanSave returns false.
        /// </summary>
        private static bool active;
        /// <summary>
        /// These are the live raiders. Death and leaving both remove a raider through RemoveRaider,
        /// and emptying the list ends the raid.
        /// </summary>
        private static List<V_Object> raiderList;
        
        /// <summary>
        /// These are absolute tick times. SetNextRaidTick and DelayRaidForever both keep the
        /// incoming tick exactly INCOMING_RAID_TICK_AMOUNT (900) ticks before the raid tick. Load
        /// restores whatever pair was saved.
        /// </summary>
        private static int nextRaidTick;
        private static int nextRaidIncomingTick;
        /// <summary>
        /// UnityEngine.Random.Range with int arguments excludes the maximum, so the base delay is
        /// 2250 to 3599 ticks.
        /// </summary>
        private const int NEXT_RAID_TICK_MIN = 2250;
        private const int NEXT_RAID_TICK_MAX = 3600;
        private const int INCOMING_RAID_TICK_AMOUNT = 900;

        /// <summary>
        /// StartRaid resets these counters, and EndRaid reports them in OnRaidEndEventArgs.
        /// </summary>
        private static int enemyKillCount;
        private static int enemySpawnAmount;
        private static List<V_ObjectInfo_NinjaTycoon_Building> damagedBuildingList;
        

        /// <summary>
        /// Assigning null to the events inside their own class drops every subscriber. The raid
        /// schedule and counters are left as they were.
        /// </summary>
        public static void CleanUp() {
            OnRaidStart_SubUnsub = null;
            OnRaidEnd_SubUnsub = null;
            OnRaidStart = null;
            OnRaidEnd = null;
            OnIncomingRaidTrigger = null;
            OnRaiderKilled = null;

            active = false;
            raiderList = null;
        }

        /// <summary>
        /// Init schedules a random next raid, and Load then replaces that schedule with the saved
        /// ticks.
        /// </summary>
        public static void Init_Load(string save) {
            CleanUp();
            Init();
            Load(save);
        }

        /// <summary>
        /// Subscribes OnTimeTick before scheduling, so the schedule is in place before the next
        /// tick arrives.
        /// </summary>
        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();

            active = false;
            raiderList = new List<V_Object>();

            TimeTickSystem.OnTimeTick += OnTimeTick;
            SetNextRaidTick();
        }

        private static void InitSubUnsub_Static() {
            
            OnRaidStart_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                h => OnRaidStart += h,
                h => OnRaidStart -= h
            );
            OnRaidEnd_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                h => OnRaidEnd += h,
                h => OnRaidEnd -= h
            );
        }

        public static void SetNextRaidTick() {
            // For example, at time 1000 with a random roll of 3000 and a normalized value of 0.5,
            // the raid tick is 1000 + 3000 + (int)(900 × 0.5 × 0.75) = 4337. The incoming tick is
            // then 3437.
            nextRaidTick = TimeTickSystem.GetTime() + UnityEngine.Random.Range(NEXT_RAID_TICK_MIN, NEXT_RAID_TICK_MAX);
            nextRaidTick += (int)(INCOMING_RAID_TICK_AMOUNT * GetMaxNinjaAmountRecruitedNormalized() * 0.75f);
            nextRaidIncomingTick = nextRaidTick - INCOMING_RAID_TICK_AMOUNT;
        }

        /// <summary>
        /// int.MaxValue - 1 leaves room below the int limit. The incoming tick becomes int.MaxValue
        /// - 901.
        /// </summary>
        public static void DelayRaidForever() {
            nextRaidTick = int.MaxValue - 1;
            nextRaidIncomingTick = nextRaidTick - INCOMING_RAID_TICK_AMOUNT;
        }

        /// <summary>
        /// Both checks use exact equality, so each event fires only on the tick whose time matches.
        /// They never match on the same tick, because the two ticks are always 900 apart.
        /// </summary>
        private static void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
            if (!IsActive()) {
                if (e.time == nextRaidTick) {
                    StartRaid();
                }
                if (e.time == nextRaidIncomingTick) {
                    OnIncomingRaidTrigger?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The &gt; 0 test makes this false while the incoming tick is still at its default of 0.
        /// Otherwise it stays true from the warning tick through the raid, until EndRaid
        /// reschedules.
        /// </summary>
        public static bool IsRaidIncoming() {
            return nextRaidIncomingTick > 0 && TimeTickSystem.GetTime() >= nextRaidIncomingTick;
        }

        public static bool IsActive() {
            return active;
        }

        /// <summary>
        /// Save stores only the two schedule ticks, not live raiders or the active flag, so saving
        /// is refused during a raid.
        /// </summary>
        public static bool CanSave() {
            return !IsActive();

        }

        /// <summary>
        /// The counters and the damaged list are reset before OnRaidStart fires, so handlers see a
        /// clean raid. Raiders appear 3 seconds later through FunctionTimer. Until then raiderList
        /// is empty, but the raid cannot end, because only RemoveRaider calls EndRaid.
        /// </summary>
        private static void StartRaid() {
            active = true;

            // Yay more stuff to reset
            enemyKillCount = 0;
            enemySpawnAmount = 0;
            damagedBuildingList = new List<V_ObjectInfo_NinjaTycoon_Building>();

            SetTimeState(TimeState.Raid_Normal, false);

            OnRaidStart?.Invoke(null, EventArgs.Empty);

            FunctionTimer.Create(SpawnRaid, 3f);
        }

        /// <summary>
        /// The order is: clear active, then restore the Normal time state, then report the raid,
        /// then schedule the next raid counted from the current time.
        /// </summary>
        private static void EndRaid() {
            active = false;

            SetTimeState(TimeState.Normal, false);

            OnRaidEnd?.Invoke(null, new OnRaidEndEventArgs {
                enemySpawnAmount = enemySpawnAmount,
                enemyKillCount = enemyKillCount,
                damagedBuildingList = damagedBuildingList
            });

            SetNextRaidTick();
        }

        private static void AddRaider(V_Object raider) {
            raiderList.Add(raider);
            
        }

        /// <summary>
        /// Called by both the death handler and the leave callback. The raid ends as soon as the
        /// count reaches zero.
        /// </summary>
        private static void RemoveRaider(V_Object raider) {
            raiderList.Remove(raider);
            if(raiderList.Count <= 0) {
                EndRaid();
            }
        }

        /// <summary>
        /// Does a linear scan and keeps a raider only if it is within maxRange, with the range
        /// inclusive. Strict &lt; keeps the earlier raider on ties. Returns null when none is in
        /// range.
        /// </summary>
        public static V_Object GetClosestRaider(UnityEngine.Vector3 position, float maxRange) {
            V_Object closestRaider = null;
            foreach(V_Object raider in raiderList) {
                if(UnityEngine.Vector3.Distance(raider.GetPosition(), position) <= maxRange) {
                    if(closestRaider == null) {
                        closestRaider = raider;
                    } else if(
                        UnityEngine.Vector3.Distance(position, raider.GetPosition()) < UnityEngine.Vector3.Distance(position, closestRaider.GetPosition())) {
                        closestRaider = raider;
                    }
                }
            }
            return closestRaider;
        }

        /// <summary>
        /// timeTotal is normally -900, and the zero check only guards the division. At the warning
        /// tick the ratio is 0, 450 ticks later it is -450 / -900 = 0.5, and at the raid tick it is
        /// 1.
        /// </summary>
        public static float GetIncomingRaidTimeRatio() {
            int timeTotal = nextRaidIncomingTick - nextRaidTick;
            if(timeTotal == 0) {
                timeTotal = 1;
            }
            return ((float)(nextRaidIncomingTick - TimeTickSystem.GetTime()) / timeTotal);
        }

        
        /// <summary>
        /// Spawn positions lie on rows from x 470 to 570, starting at y 80 and stepping down 30 per
        /// row. Which branch runs depends on GetAmountNinja: at most 3, at most 6, or more.
        /// </summary>
        private static void SpawnRaid() {
            List<UnityEngine.Vector3> spawnList = new List<UnityEngine.Vector3>();
            float spawnStartPosY = 80f;
            float spawnNextPosYOffset = 30f;

            if(GetAmountNinja() <= 3) {
                // 3 Ninjas, 12 Minions
                // No ogres
                int amount = 6;
                // Two rows at y 80 and 50, each requesting 6 positions, all spawned as minions
                // with health 120.
                for(int i = 0; i < 2; i++) {
                    spawnList.AddRange(MyUtils.GetPositionListAlongAxis(
                        new UnityEngine.Vector3(470, spawnStartPosY - (spawnNextPosYOffset * i)), 
                        new UnityEngine.Vector3(570, spawnStartPosY - (spawnNextPosYOffset * i)),
                        amount)
                    );
                }
                foreach(UnityEngine.Vector3 position in spawnList) {
                    CreateRaider(position, 28f, 120);
                }
            } else if(GetAmountNinja() <= 6) {
                // 6 Ninjas, 24 Minions, 2 Ogres
                int amountOfNinjas = 6;
                // Four rows, down to y -10.
                for(int i = 0; i < 4; i++) {
                    spawnList.AddRange(MyUtils.GetPositionListAlongAxis(
                        new UnityEngine.Vector3(470, spawnStartPosY - (spawnNextPosYOffset * i)), 
                        new UnityEngine.Vector3(570, spawnStartPosY - (spawnNextPosYOffset * i)),
                        amountOfNinjas)
                    );
                }
                int raiderHealth = 130;
                // With 4 or more buildings needing repairs, minion health drops from 130 to 50.
                if(V_ObjectInfo_NinjaTycoon_Building.GetAmountOfBuildingsInNeedOfRepairs() >= 4) {
                    raiderHealth = 50;
                }
                foreach(UnityEngine.Vector3 position in spawnList) {
                    CreateRaider(position, 30f, raiderHealth);
                }
                // Ogre positions are drawn at random from the minion positions, so an ogre can
                // share a spot with a minion or with another ogre.
                for(int i = 0; i < 2; i++) {
                    CreateRaiderOgre(MyUtils.GetRandomItemFromList(spawnList), 23f, 500 + 0);
                }
            } else {
                // 36 Enemies, 4 Ogres
                int amountOfNinjas = 6;
                // Six rows, down to y -70, with minion health 150 (or 50) and four ogres at health
                // 700.
                for(int i = 0; i < 6; i++) {
                    spawnList.AddRange(MyUtils.GetPositionListAlongAxis(
                        new UnityEngine.Vector3(470, spawnStartPosY - (spawnNextPosYOffset * i)), 
                        new UnityEngine.Vector3(570, spawnStartPosY - (spawnNextPosYOffset * i)),
                        amountOfNinjas)
                    );
                }
                int raiderHealth = 150;
                if(V_ObjectInfo_NinjaTycoon_Building.GetAmountOfBuildingsInNeedOfRepairs() >= 4) {
                    raiderHealth = 50;
                }
                foreach(UnityEngine.Vector3 position in spawnList) {
                    CreateRaider(position, 30f, raiderHealth);
                }
                for(int i = 0; i < 4; i++) {
                    CreateRaiderOgre(MyUtils.GetRandomItemFromList(spawnList), 23f, 500 + 200);
                }
            }
        }


        /// <summary>
        /// The Leave logic's callback removes the raider from the list and destroys it. The
        /// AttackBuilding logic's callback starts that leave, so a raider that leaves alive still
        /// counts toward ending the raid.
        /// </summary>
        private static V_Object CreateRaider(UnityEngine.Vector3 position, float speed, int healthAmount) {
            V_Object raider = CreateBasicUnit(position, Team.GetEvil(), speed, healthAmount, 
                SpriteHolder.instance.m_BattlesEnemyMinionSpriteSheet, 
                V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Walk"), 
                V_AnimationSystem.UnitAnimType.GetUnitAnimType("dMinion_Idle"));

            V_ObjectLogic_NinjaTycoon_Raider_Leave logic_Leave = new V_ObjectLogic_NinjaTycoon_Raider_Leave(
                raider, raider.GetLogic<V_ObjectWalkerAnimated>(), position,
                () => {
                    RemoveRaider(raider);
                    raider.DestroySelf();
                });
            raider.AddActiveLogic(logic_Leave);
            raider.AddActiveLogic(new V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding(
                raider, raider.GetLogic<V_ObjectWalkerAnimated>(),
                () => {
                    logic_Leave.Leave();
                }));

            raider.GetLogic<V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding>().OnBuildingDamaged += (object sender, EventArgs e) => {
                V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding.OnBuildingDamagedEventArgs args
                    = e as V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding.OnBuildingDamagedEventArgs;

                // Contains keeps each building in the list only once, however many raiders or hits
                // damage it.
                if (!damagedBuildingList.Contains(args.targetBuilding)) {
                    damagedBuildingList.Add(args.targetBuilding);
                }
            };

            // A dying raider is counted as a kill and reported before RemoveRaider, so if it is
            // the last one, OnRaidEnd already sees the final kill count.
            raider.GetLogic<V_HealthSystem>().OnDead += (object sender, EventArgs e) => {
                // Raider died
                enemyKillCount++;
                OnRaiderKilled?.Invoke(raider, EventArgs.Empty);
                RemoveRaider(raider);

            };

            // Each created raider is counted, whether it later dies or leaves.
            enemySpawnAmount++;
            AddRaider(raider);

            return raider;
        }

        /// <summary>
        /// Wired the same way as CreateRaider, then resized. It finds the prefab's "Shadow" and
        /// "Body" children by name, moves them, and scales the whole unit to 1.3.
        /// </summary>
        private static V_Object CreateRaiderOgre(UnityEngine.Vector3 position, float speed, int healthAmount) {
            V_Object raider = CreateBasicUnit(position, Team.GetEvil(), speed, healthAmount,
                SpriteHolder.instance.m_OgreSpriteSheet,
                V_AnimationSystem.UnitAnimType.GetUnitAnimType("dOgre_Walk"),
                V_AnimationSystem.UnitAnimType.GetUnitAnimType("dOgre_Idle"));

            V_ObjectLogic_NinjaTycoon_Raider_Leave logic_Leave = new V_ObjectLogic_NinjaTycoon_Raider_Leave(
                raider, raider.GetLogic<V_ObjectWalkerAnimated>(), position,
                () => {
                    RemoveRaider(raider);
                    raider.DestroySelf();
                });
            raider.AddActiveLogic(logic_Leave);
            raider.AddActiveLogic(new V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding(
                raider, raider.GetLogic<V_ObjectWalkerAnimated>(),
                () => {
                    logic_Leave.Leave();
                }));

            raider.GetLogic<V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding>().OnBuildingDamaged += (object sender, EventArgs e) => {
                V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding.OnBuildingDamagedEventArgs args
                    = e as V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding.OnBuildingDamagedEventArgs;

                if (!damagedBuildingList.Contains(args.targetBuilding)) {
                    damagedBuildingList.Add(args.targetBuilding);
                }
            };

            raider.GetLogic<V_HealthSystem>().OnDead += (object sender, EventArgs e) => {
                // Raider died
                enemyKillCount++;
                OnRaiderKilled?.Invoke(raider, EventArgs.Empty);
                RemoveRaider(raider);

            };

            enemySpawnAmount++;
            AddRaider(raider);

            UnityEngine.Vector3 shadowPositionOffset = new UnityEngine.Vector3(0, -7f);
            UnityEngine.Vector3 bodyPositionOffset = new UnityEngine.Vector3(0, 5f);
            UnityEngine.Vector3 shadowScaleOffset = new UnityEngine.Vector3(12f, 12f);
            UnityEngine.Vector3 targetScale = new UnityEngine.Vector3(1.3f, 1.3f, 1f);

            UnityEngine.Transform baseTransform = raider.GetLogic<V_IObjectTransform>().GetTransform();

            UnityEngine.Transform shadowTransform = baseTransform.Find("Shadow");
            shadowTransform.localPosition = shadowPositionOffset;
            shadowTransform.localScale = shadowScaleOffset;

            baseTransform.Find("Body").localPosition = bodyPositionOffset;
            raider.GetLogic<V_IObjectTransform>().SetScale(targetScale);

            return raider;
        }

        /// <summary>
        /// Builds a unit from related objects, with a pathfinding walker that uses the instantiated
        /// prefab's Seeker. The transform, world position and death handling all read
        /// walker.GetPosition, so the walker is created first. The body transform must exist before
        /// the skeleton, which draws through it.
        /// </summary>
        private static V_Object CreateBasicUnit(UnityEngine.Vector3 spawnPosition, Team unitTeam, float walkerSpeed, int healthNumberAmount, 
            UnityEngine.Material materialSpriteSheet, V_AnimationSystem.UnitAnimType walkAnimType, V_AnimationSystem.UnitAnimType idleAnimType) {

            V_Object unit = V_Object.CreateObject(V_Main.UpdateType.Unit);

            // Rigitbody Parent
            UnityEngine.Transform unitObject = UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfV_Unit_NinjaTycoon, spawnPosition, UnityEngine.Quaternion.identity);


            V_IObjectWalker walker = new V_ObjectWalker_Pathfinding(spawnPosition, walkerSpeed, unitObject.GetComponent<Seeker>());
            unit.AddRelatedObject(walker);
            unit.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(walker));

            V_IObjectTransform objectTransform = new V_ObjectTransform_LateUpdate(
                unitObject, walker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList);
            unit.AddRelatedObject(objectTransform);


            V_IObjectTransformBody bodyTransform = new V_ObjectTransformBody(
                unitObject.Find("Body"), materialSpriteSheet);

            unit.AddRelatedObject(bodyTransform);

            // Overlaping position stuff
            unit.AddRelatedObject(new V_IUnitOverlapHandler_Class());

            // Animation system
            V_AnimationSystem.V_UnitSkeleton skeleton = new V_AnimationSystem.V_UnitSkeleton(1f,
                bodyTransform.ConvertBodyLocalPositionToWorldPosition, bodyTransform.SetBodyMesh);
            unit.AddRelatedObject(skeleton);
            unit.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(skeleton));

            // Base Data
            V_AnimationSystem.V_UnitAnimation unitAnimation = new V_AnimationSystem.V_UnitAnimation(skeleton);
            unit.AddRelatedObject(unitAnimation);
            unit.AddRelatedObject(new V_IHasTeam_Class(unitTeam));
            unit.AddRelatedObject(new V_IHasWorldPosition_Class(walker.GetPosition));
            unit.AddRelatedObject(new V_ITarget_Actor_Class(unit, false, true));


            V_IHealthSystemNumber healthSystemNumber = new V_HealthSystemNumber(healthNumberAmount);
            unit.AddRelatedObject(healthSystemNumber);
            unit.AddRelatedObject(new V_EventOnKill(healthSystemNumber, unit));
            unit.AddRelatedObject(new V_ObjectTransform_HealthSystemNumber(objectTransform, healthSystemNumber));

            // unit.GetTeam() is evaluated here, after the team object was added above.
            unit.AddRelatedObject(new V_ITarget_Actee_Class(unit.GetPosition, unit.GetTeam(), true, false, true));
            unit.AddRelatedObject(new V_HealthSystem(healthSystemNumber, null));

            // When health runs out, this handler's callback destroys the unit through
            // unit.DestroySelf.
            unit.AddRelatedObject(new V_ObjectLogic_HandleDeath_Legacy(walker.GetPosition, null, healthSystemNumber, unit.DestroySelf));


            // Animation Walker
            V_ObjectWalkerAnimated logic_walkerAnimated =
                new V_ObjectWalkerAnimated(walker, unitAnimation, walkAnimType, idleAnimType);
            unit.AddActiveLogic(logic_walkerAnimated);

            return unit;
        }


        /// <summary>
        /// Only the two ticks are written, in this order, between "RAID" endpoints.
        /// </summary>
        public static string Save() {
            string[] saveArr = new string[] {
                ""+nextRaidTick,
                ""+nextRaidIncomingTick
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "RAID");
        }

        /// <summary>
        /// Indices 0 and 1 follow Save's order. int.Parse throws on a non-numeric entry.
        /// </summary>
        public static void Load(string save) {
            string[] saveArray = MyUtils.LoadStringWithEndpoints(save, "RAID");
            nextRaidTick = int.Parse(        saveArray[0]);
            nextRaidIncomingTick = int.Parse(saveArray[1]);


        }
    }


    public static partial class Regions {

        public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyNinjaListChanged_SubUnsub;

        public static event EventHandler OnAnyNinjaListChanged;

        
        /// <summary>
        /// The list is null after CleanUp, empty after Init, and filled by SetupMapLevel.
        /// </summary>
        private static List<Single> regionList;

        
        public static void CleanUp() {
            OnAnyNinjaListChanged_SubUnsub = null;
            OnAnyNinjaListChanged = null;

            regionList = null;
            
        }

        private static void InitSubUnsub_Static() {
            
            OnAnyNinjaListChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                h => OnAnyNinjaListChanged += h,
                h => OnAnyNinjaListChanged -= h
            );
        }

        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();

            regionList = new List<Single>();
        }

        /// <summary>
        /// Appends regions without clearing, so calling it twice doubles the list. The default
        /// label falls into the Level_1 case, so any other level gets Level 1's regions. Each skill
        /// type passed creates one slot, so R2_3 has three slots.
        /// </summary>
        public static void SetupMapLevel(MapLevel.Type mapLevelType) {
            switch (mapLevelType) {
                default:
                case MapLevel.Type.Level_1:
                    // Level 1
                    regionList.Add(new Single(Single.Type.R1_1, Ninja.Skill.Type.None));
                    regionList.Add(new Single(Single.Type.R1_2, Ninja.Skill.Type.Attack));
                    regionList.Add(new Single(Single.Type.R1_3, Ninja.Skill.Type.Support, Ninja.Skill.Type.Agility));
                    break;
                case MapLevel.Type.Level_2:
                    // Level 2
                    regionList.Add(new Single(Single.Type.R2_1, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Stealth));
                    regionList.Add(new Single(Single.Type.R2_2, Ninja.Skill.Type.Support));
                    regionList.Add(new Single(Single.Type.R2_3, Ninja.Skill.Type.Agility, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Support));
                    regionList.Add(new Single(Single.Type.R2_4, Ninja.Skill.Type.None));
                    break;
                case MapLevel.Type.Level_3:
                    // Level 3
                    regionList.Add(new Single(Single.Type.R3_1, Ninja.Skill.Type.Agility, Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Attack));
                    regionList.Add(new Single(Single.Type.R3_2, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Stealth));
                    regionList.Add(new Single(Single.Type.R3_3, Ninja.Skill.Type.Agility, Ninja.Skill.Type.Support, Ninja.Skill.Type.Stealth));
                    regionList.Add(new Single(Single.Type.R3_4, Ninja.Skill.Type.Support, Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Agility));
                    regionList.Add(new Single(Single.Type.R3_5, Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Support));
                    break;
            }
        }

        /// <summary>
        /// Regions are built for the current MapLevel.mapLevel first, because Load only restores
        /// regions that already exist.
        /// </summary>
        public static void FirstUpdate_Load(string save) {
            SetupMapLevel(MapLevel.mapLevel);
            Load(save);
        }

        /// <summary>
        /// Each region is serialized by Save_Single and joined by the list separator token, in list
        /// order.
        /// </summary>
        public static string Save() {
            string[] saveArr = new string[] {
                MyUtils.Save_List(regionList, (Single single) => {
                    return single.Save_Single();
                }, "#REGIONSSINGLELIST#"),
                ""
            };
            return MyUtils.SaveStringWithEndpoints(saveArr, "REGIONS");
        }

        /// <summary>
        /// Saved entries are matched to regions by position. Extra entries are ignored, and a
        /// region with no entry keeps its current state. For example, with 4 regions and 3 entries,
        /// the fourth region is untouched.
        /// </summary>
        public static void Load(string save) {
            string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "REGIONS");

            List<string> regionSingleSaveList = MyUtils.Load_List(saveArr[0],
                (string s) => {
                    return s;
                }, "#REGIONSSINGLELIST#");

            for(int i = 0; i < regionList.Count; i++) {
                if (i < regionSingleSaveList.Count) {
                    regionList[i].Load_Single(regionSingleSaveList[i]);
                }
            }

            
        }

        public static List<Single> GetRegionList() {
            return regionList;
        }

        /// <summary>
        /// Returns true when the list is empty, since no region fails the check.
        /// </summary>
        public static bool IsRegionFullySecured() {
            foreach(Single single in regionList) {
                if (!single.IsFullySecured()) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Duplicates are kept, so the result has one entry per open slot across all regions.
        /// </summary>
        public static List<Ninja.Skill.Type> GetOpenSlotsNinjaSpecTypeList() {
            List<Ninja.Skill.Type> ninjaSpecTypeList = new List<Ninja.Skill.Type>();
            foreach(Single single in regionList) {
                ninjaSpecTypeList.AddRange(single.GetOpenSlotsNinjaSpecTypeList());
            }
            return ninjaSpecTypeList;
        }

        /// <summary>
        /// Returns the first region, in list order, with an open slot whose type equals
        /// ninja.GetSpecialization(), or null if there is none. AddNinja(Ninja) instead picks a
        /// slot with IsSpecialized.
        /// </summary>
        public static Single GetRegionToSendNinjaTo(Ninja ninja) {
            foreach(Single single in regionList) {
                List<Ninja.Skill.Type> ninjaSpecTypeList = single.GetOpenSlotsNinjaSpecTypeList();
                Ninja.Skill.Type ninjäSpecType = ninja.GetSpecialization();
                if (ninjaSpecTypeList.Contains(ninjäSpecType)) {
                    // can be filled by ninja
                    return single;
                }
            }
            return null;
        }

        public partial class Single {
            public MyUtils.EventHandlerClass.SubUnsubHandler OnNinjaListChanged_SubUnsub;

            public event EventHandler OnNinjaListChanged;

            public Type type;

            /// <summary>
            /// Holds one slot per skill type given to the constructor, in the same order. The array
            /// length never changes afterward.
            /// </summary>
            public NinjaSlot[] ninjaSlotArr;

            /// <summary>
            /// With no skill types the region has no slots, and IsFullySecured is then true for it.
            /// </summary>
            public Single(Type type, params Ninja.Skill.Type[] ninjaSpecTypeArr) {
                InitSubUnsub();
                this.type = type;
                List<NinjaSlot> ninjaSlotList = new List<NinjaSlot>();
                foreach(Ninja.Skill.Type ninjaSpecType in ninjaSpecTypeArr) {
                    NinjaSlot ninjaSlot = new NinjaSlot {
                        skillSpecType = ninjaSpecType
                    };
                    ninjaSlotList.Add(ninjaSlot);
                }
                ninjaSlotArr = ninjaSlotList.ToArray();
            }

            private void InitSubUnsub() {
                
                OnNinjaListChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                    h => OnNinjaListChanged += h,
                    h => OnNinjaListChanged -= h
                );
            }

            /// <summary>
            /// Counts all slots, filled or empty.
            /// </summary>
            public int GetNinjaSlots() {
                return ninjaSlotArr.Length;
            }

            public bool IsFullySecured() {
                foreach(NinjaSlot ninjaSlot in ninjaSlotArr) {
                    if(ninjaSlot.ninja == null) {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// The index is not range-checked, so an out-of-range index throws
            /// IndexOutOfRangeException.
            /// </summary>
            public bool IsSlotOccupied(int index) {
                return ninjaSlotArr[index].ninja != null;
            }

            public Ninja.Skill.Type GetSkillSpecTypeInIndex(int index) {
                return ninjaSlotArr[index].skillSpecType;
            }

            public List<Ninja.Skill.Type> GetOpenSlotsNinjaSpecTypeList() {
                List<Ninja.Skill.Type> ninjaSpecTypeList = new List<Ninja.Skill.Type>();
                foreach(NinjaSlot ninjaSlot in ninjaSlotArr) {
                    if (ninjaSlot.ninja == null) {
                        ninjaSpecTypeList.Add(ninjaSlot.skillSpecType);
                    }
                }
                return ninjaSpecTypeList;
            }

            /// <summary>
            /// Fills only the first empty slot whose type the ninja IsSpecialized in. If no slot
            /// fits, nothing changes and no event fires.
            /// </summary>
            public void AddNinja(Ninja ninja) {
                for(int i = 0; i < ninjaSlotArr.Length; i++) {
                    if (ninja.IsSpecialized(ninjaSlotArr[i].skillSpecType)) {
                        // Add this ninja
                        if (ninjaSlotArr[i].ninja == null) {
                            // Empty
                            AddNinja(i, ninja);
                            break;
                        }
                    }
                }
            }

            /// <summary>
            /// Overwrites any ninja already in the slot. Raises this region's event, then the
            /// static any-region event, both with the region as sender.
            /// </summary>
            public void AddNinja(int slotIndex, Ninja ninja) {
                ninjaSlotArr[slotIndex].ninja = ninja;
                OnNinjaListChanged?.Invoke(this, EventArgs.Empty);
                OnAnyNinjaListChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
