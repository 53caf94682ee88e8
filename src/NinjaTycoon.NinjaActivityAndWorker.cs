/*
 * Holds ninja skill bar widgets, the activity objects a ninja can be busy with, the ninja state
 * list, and the static roster of workers with hiring, firing, save/load and unit spawning. Each
 * activity subclass forwards its inner source's progress events as its own OnProgressTick and
 * writes its fields into a string tagged NINJAACTIVITY, with the type code first. Worker.Init must
 * run before anything touches instanceList, because CleanUp sets it to null. A worker's position
 * in instanceList is its save id, so SaveId, LoadId and the order of the saved list all depend on
 * that list staying in the same order.
 */
using System;
using CodeMonkey.Utils;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {

    /*
     *      Ninja    
     * */
    public partial class Ninja {
        public partial class Skill {
            public enum Type {
                Stealth,
                Attack,
                Support,
                Agility,
                None,
            }
            /// <summary>
            /// Groups the three bars of one skill (base, equipment, specialization) with a
            /// highlight sprite for each, so they can be sized, outlined and tooltipped together.
            /// </summary>
            public struct UIBarFull {
                public UI_Bar normal;
                public UI_Bar equip;
                public UI_Bar specialization;
                public UI_Sprite normalHighlight;
                public UI_Sprite equipHighlight;
                public UI_Sprite specializationHighlight;

                /// <summary>
                /// Reads all three ratios from the skill and hands them to the float overload
                /// below.
                /// </summary>
                public void SetSize(NinjaTycoon.Ninja.Skill skill) {
                    SetSize(skill.GetRatio(), skill.GetRatioEquip(), skill.GetRatioSpecialization());
                }
                public void SetSize(float ratioNormal, float ratioEquip, float ratioSpec) {
                    normal.SetSize(ratioNormal);
                    equip.SetSize(ratioEquip);
                    specialization.SetSize(ratioSpec);

                    // A highlight is shown only when its ratio reaches at least 1; a ratio of 0.99
                    // hides it and 1.0 shows it.
                    normalHighlight.gameObject.SetActive(ratioNormal >= 1f);
                    equipHighlight.gameObject.SetActive(ratioEquip >= 1f);
                    specializationHighlight.gameObject.SetActive(ratioSpec >= 1f);
                }
                /// <summary>
                /// The same outline object is given to all three bars.
                /// </summary>
                public void AddOutline(UI_Bar.Outline outline) {
                    normal.AddOutline(outline);
                    equip.AddOutline(outline);
                    specialization.AddOutline(outline);
                }
                /// <summary>
                /// All three bars get the same tooltip function, so hovering any part of the skill
                /// gives the same tip.
                /// </summary>
                public void AddTooltip(Func<string> getTooltip) {
                    CodeMonkey.Utils.Tooltip_UI.AddTip(normal, getTooltip);
                    CodeMonkey.Utils.Tooltip_UI.AddTip(equip, getTooltip);
                    CodeMonkey.Utils.Tooltip_UI.AddTip(specialization, getTooltip);
                }
            }

            public Equip GetEquip() {
                return equip;
            }
            /// <summary>
            /// False both when no equipment is set and when its tier is 0 or below.
            /// </summary>
            public bool HasEquip() {
                return equip != null && equip.GetTier() > 0;
            }
            public Color GetColor() {
                return GetColor(type);
            }
        }
        /// <summary>
        /// Base activity; its own Save writes only the type code at index 0, and Mission and
        /// Injured put their extra fields after it.
        /// </summary>
        public class NinjaActivity {
            public enum Type {
                Training,
                Mission,
                Injured,
                Inspiring,
            }
            public Type type;

            public NinjaActivity() {}

            // Saving
            public virtual string Save() {
                string[] content = {
                    MyUtils.SaveEnumAsStringInt(type),
                };
                return MyUtils.SaveStringWithEndpoints(content, "NINJAACTIVITY");
            }
            // Loading
            public virtual void Load(string save) {
                string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJAACTIVITY");
            }





            /// <summary>
            /// Activity for a ninja on a mission; progress comes straight from the mission object.
            /// </summary>
            public class Mission : NinjaActivity {
                NinjaTycoon.Mission mission;

                public Mission(NinjaTycoon.Mission mission) {
                    type = NinjaActivity.Type.Mission;
                    this.mission = mission;

                    // Re-raises the mission's progress event with this activity as sender, so
                    // listeners see the activity and not the mission.
                    mission.OnProgressChange += (object sender, EventArgs e) => {
                        OnProgressTick?.Invoke(this, e);
                    };
                }
                /// <summary>
                /// Loading constructor that expects the layout written by Save below: index 0 is
                /// the type and index 1 is the mission's save id. int.Parse throws if index 1 is
                /// missing or not a number.
                /// </summary>
                public Mission(string save) {
                    string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJAACTIVITY");

                    // The type is set directly here rather than parsed from index 0.
                    type = NinjaActivity.Type.Mission;
                    int missionId = int.Parse(content[1]);
                    mission = NinjaTycoon.Mission.LoadId(missionId);

                    mission.OnProgressChange += (object sender, EventArgs e) => {
                        OnProgressTick?.Invoke(this, e);
                    };
                }

                public event EventHandler OnProgressTick;

                public float GetProgress() {
                    return mission.GetProgress();
                }

                /// <summary>
                /// Writes the mission's save id after the type so the loading constructor can look
                /// it up again with LoadId.
                /// </summary>
                public override string Save() {
                    string[] content = {
                        MyUtils.SaveEnumAsStringInt(type),
                        ""+mission.SaveId(),
                    };
                    return MyUtils.SaveStringWithEndpoints(content, "NINJAACTIVITY");
                }
        
            }

            /// <summary>
            /// Training has no Save override, so only its type code is written.
            /// </summary>
            public class Training : NinjaActivity {
                public SkillTrainer skillTrainer;
                public SkillTraining skillTraining;

                public Training(SkillTrainer skillTrainer, SkillTraining skillTraining) {
                    type = NinjaActivity.Type.Training;
                    this.skillTrainer = skillTrainer;
                    this.skillTraining = skillTraining;

                    // Forwards each training tick as this activity's own progress event.
                    skillTraining.OnTrainingTick += (object sender, EventArgs e) => {
                        OnProgressTick?.Invoke(this, e);
                    };
                }

                public event EventHandler OnProgressTick;
            }

            /// <summary>
            /// Injury activity; a GenericActivity holds the progress count, and OnInjuryHealed is
            /// passed to it as its last argument.
            /// </summary>
            public class Injured : NinjaActivity {
                GenericActivity activity;
                public Injured(int progressTickMax, System.Action OnInjuryHealed) {
                    type = NinjaActivity.Type.Injured;

                    // Built with progressTickMax, 1f, a callback that always returns true, and the
                    // heal callback.
                    activity = new GenericActivity(
                        progressTickMax,
                        1f,
                        () => { return true; },
                        OnInjuryHealed
                    );
                    activity.OnProgressTick += OnProgressTickFunc;
                }

                public event EventHandler OnProgressTick;
                public float GetProgress() {
                    return activity.GetProgress();
                }

                private void OnProgressTickFunc(object sender, EventArgs e) {
                    OnProgressTick?.Invoke(this, e);
                }

                public void SetProductivity(float productivity) {
                    activity.SetProductivity(productivity);
                }

                // Saving
                public override string Save() {
                    // If no activity exists, a placeholder with a max of 10 and an empty heal
                    // callback is created and kept, so saving never reads a null activity.
                    if (activity == null) {
                        activity = new GenericActivity(10, 1f, () => { return true; }, () => { });
                    }
                    // Layout: index 0 type, index 1 current progress tick, index 2 progress tick
                    // max.
                    string[] content = {
                    MyUtils.SaveEnumAsStringInt(type),
                    ""+activity.GetProgressTick(),
                    ""+activity.GetProgressTickMax(),
                };
                    return MyUtils.SaveStringWithEndpoints(content, "NINJAACTIVITY");
                }
                // Loading
                public override void Load(string save) {
                    // Load writes into the existing activity, so the instance must first be built
                    // with the constructor, which is what creates it.
                    string[] content = MyUtils.LoadStringWithEndpoints(save, "NINJAACTIVITY");

                    MyUtils.StringArrPushIfIndex(1, ref content, "0");
                    // An empty progress field is read as "0" instead of failing in float.Parse.
                    if (content[1] == "") content[1] = "0";
                    activity.SetProgressTick(float.Parse(content[1]));

                    MyUtils.StringArrPushIfIndex(2, ref content, "0");
                    if (content[2] == "") content[2] = "0";
                    // The max is parsed as int while the current tick is parsed as float, matching
                    // the two setters.
                    activity.SetProgressTickMax(int.Parse(content[2]));
                }
            }

            /// <summary>
            /// Inspiring only stores its building and has no Save override, so only the type code
            /// is written.
            /// </summary>
            public class Inspiring : NinjaActivity {
                public V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire inspireBuilding;

                public Inspiring(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire inspireBuilding) {
                    type = NinjaActivity.Type.Inspiring;
                    this.inspireBuilding = inspireBuilding;
                }
            }
        }

        public enum State {
            Idle,
            Training,
            Mission,
            Injured,
            Captured,
            Dead,
            Inspiring,
            Raid_Hide,
            Raid_Tower,
            Fired,
            Region,
        }
    }

    public partial class Worker {
        /// <summary>
        /// Static events shared by every worker; CleanUp drops all of their subscribers.
        /// </summary>
        public static event EventHandler OnHiredWorker;
        public static event EventHandler OnAnyChangeActivity;
        public static event EventHandler OnFiredWorker;

        /// <summary>
        /// Wrappers that add and remove handlers on the static hire and fire events;
        /// InitSubUnsub_Static builds them.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnHiredWorker_SubUnsub;
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnFiredWorker_SubUnsub;

        /// <summary>
        /// Roster of all workers; a worker's index here is its save id.
        /// </summary>
        public static List<Worker> instanceList;

        /// <summary>
        /// After this, instanceList is null until Init or Load assigns a new list.
        /// </summary>
        public static void CleanUp() {
            OnHiredWorker_SubUnsub = null;
            OnFiredWorker_SubUnsub = null;
            OnHiredWorker = null;
            OnAnyChangeActivity = null;
            OnFiredWorker = null;

            instanceList = null;
        }
        /// <summary>
        /// Order matters: clear old subscribers and list first, then rebuild the handlers and start
        /// an empty roster.
        /// </summary>
        public static void Init() {
            CleanUp();

            InitSubUnsub_Static();
            instanceList = new List<Worker>();
        }
        /// <summary>
        /// Replaces the whole roster with the workers read from the save.
        /// </summary>
        public static void FirstUpdate_Load(string save) {
            Load(save);
        }






        // Saving
        private static readonly ResourceAmount WORKER_COST = new ResourceAmount {
            resourceType = Resource.Type.Gold,
            amount = 30,
        };
        /// <summary>
        /// Each worker already hired adds 3 gold to the next hire on top of the base 30.
        /// </summary>
        private static readonly ResourceAmount WORKER_COST_INCREASE = new ResourceAmount {
            resourceType = Resource.Type.Gold,
            amount = 3,
        };
        /// <summary>
        /// Writes every worker in list order, so later loads give each worker the same index and
        /// the same save id.
        /// </summary>
        public static string Save() {
            string[] content = {
                MyUtils.Save_List(instanceList, Save_Single_Static, "#WORKERLIST#"),
            };
            return MyUtils.SaveStringWithEndpoints(content, "WORKER");
        }
        // Loading
        public static void Load(string save) {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "WORKER");

            // A save with no fields is treated as one empty field, so content[0] can always be
            // read.
            if (content.Length == 0) content = new string[]{ "" };
            instanceList = MyUtils.Load_List<Worker>(content[0], Load_Single, "#WORKERLIST#");
        }







        /// <summary>
        /// Builds a new list on every call by checking each worker's IsIdle.
        /// </summary>
        public static List<Worker> GetIdleWorkerList() {
            List<Worker> idleWorkers = new List<Worker>();
            foreach (Worker worker in instanceList) {
                if (worker.IsIdle()) {
                    // Is Idle
                    idleWorkers.Add(worker);
                }
            }
            return idleWorkers;
        }
        /// <summary>
        /// Allocates the full idle list just to count it.
        /// </summary>
        public static int GetIdleWorkerCount() {
            return GetIdleWorkerList().Count;
        }

        /*
         *      Hire Worker
         * */
        public static bool TryHireWorker() {
            return TryHireWorker(null);
        }
        /// <summary>
        /// For callers that do not need the new worker.
        /// </summary>
        public static bool TryHireWorker(V_ObjectInfo_NinjaTycoon_Building workerHouse) {
            Worker worker;
            return TryHireWorker(out worker, workerHouse);
        }
        /// <summary>
        /// Base cost plus the per-worker increase, then reduced by the CheaperCosts inspire bonus.
        /// With 5 workers: 30 + 3 × 5 = 45 gold; a bonus of 0.2 removes 45 × 0.2 = 9.
        /// </summary>
        public static ResourceAmount GetNextWorkerCost() {
            ResourceAmount cost = WORKER_COST + WORKER_COST_INCREASE * NinjaTycoon.GetAmountWorker();
            cost -= cost * V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.GetBonusEffect(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.Bonus.CheaperCosts);
            return cost;
        }
        public static int GetNextWorkerCostGoldAmount() {
            return GetNextWorkerCost().GetAmount(Resource.Type.Gold);
        }
        /// <summary>
        /// The cap is checked before spending, and &amp;&amp; skips TrySpendResource when at the
        /// cap, so no gold is taken when hiring is refused.
        /// </summary>
        public static bool TryHireWorker(out Worker worker, V_ObjectInfo_NinjaTycoon_Building workerHouse) {
            ResourceAmount cost = GetNextWorkerCost();
            if (
                NinjaTycoon.GetAmountWorker() < NinjaTycoon.GetAmountMaxWorker() && 
                NinjaTycoon.TrySpendResource(cost)
            ) {
                // Hire Worker
                worker = ForceHireWorker(workerHouse);
                return true;
            } else {
                worker = null;
                return false;
            }
        }
        /// <summary>
        /// Skips both the cap and the cost; TryHireWorker calls it only after the cost is paid. The
        /// Worker constructor also spawns the worker's unit in the world.
        /// </summary>
        public static Worker ForceHireWorker(V_ObjectInfo_NinjaTycoon_Building workerHouse) {
            Worker worker = new Worker();            
            // With no house given, the worker has no house and is not added as an occupant
            // anywhere.
            if (workerHouse != null) {
                worker.house = workerHouse;
                workerHouse.AddOccupant(worker);
            }

            instanceList.Add(worker);
            // The new worker is the sender of the hire event.
            OnHiredWorker?.Invoke(worker, EventArgs.Empty);
            return worker;
        }
        /// <summary>
        /// The wage per worker is 0, so this always returns 0 whatever the worker count.
        /// </summary>
        public static int GetWorkerWageCostGold() {
            int unitWage = 0;
            return unitWage * NinjaTycoon.GetAmountWorker();
        }

        public static Color GetWorkerColor() { return workerColor; }
        public static Sprite GetWorkerSprite() { return SpriteHolder.instance.s_Worker; }

        public partial class WorkerSprite {
            public string head;
            public string body;
            public string katana;

            public Texture2D texture;

            /// <summary>
            /// Head parts pick the normal, skin-mask or hair-mask head sheet by texture type. Body
            /// parts always get the body sheet whatever the texture type. Unlisted parts fall to
            /// the head branch through default.
            /// </summary>
            private Texture2D GetTexture(TextureType textureType, BodyPart bodyPart) {
                switch (bodyPart) {
                    default:
                    case BodyPart.Head_Down:
                    case BodyPart.Head_Right:
                    case BodyPart.Head_Up:
                        switch (textureType) {
                            default:
                            case TextureType.Normal:
                                return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead;
                            case TextureType.SkinMask:
                                return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_SkinMask;
                            case TextureType.HairMask:
                                return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_HairMask;
                        }
                    case BodyPart.Body_Down:
                    case BodyPart.Body_Right:
                    case BodyPart.Body_Up:
                        return NinjaTycoonInspectorContainer.i.spritesheetPeasantBody;
                }
            }
            private Color[] GetDefaultColorArr(TextureType textureType, BodyPart bodyPart, int index) {
                var defaultTexture = GetTexture(textureType, bodyPart);
                switch (bodyPart) {
                    default:
                    // Cells are 128 px. The column is floor(index / 8) * 3 plus the facing offset
                    // (Down 0, Right 1, Up 2), and the row is index % 8. For example, index 10
                    // facing Right gives column 1 * 3 + 1 = 4 and row 2, so pixels start at x 512,
                    // y 256.
                    case BodyPart.Head_Down: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 0, index % 8, 128);
                    case BodyPart.Head_Right: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 1, index % 8, 128);
                    case BodyPart.Head_Up: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 2, index % 8, 128);
                    case BodyPart.Body_Down: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 0, index % 8, 128);
                    case BodyPart.Body_Right: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 1, index % 8, 128);
                    case BodyPart.Body_Up: return GetColorArr(defaultTexture, Mathf.FloorToInt(index / 8f) * 3 + 2, index % 8, 128);
                }
            }

            private Color[] GetColorArr(Texture2D tex, int col, int row, int squareSize) {
                return GetColorArr(tex, col, row, squareSize, squareSize);
            }
            private Color[] GetColorArr(Texture2D tex, int col, int row, int colSize, int rowSize) {
                // Reads one block of pixels whose lower-left corner is at column * colSize, row *
                // rowSize.
                return tex.GetPixels(colSize * col, rowSize * row, colSize, rowSize);
            }
        }

        /// <summary>
        /// Built once on each Init, after CleanUp has cleared the old handlers.
        /// </summary>
        private static void InitSubUnsub_Static() {
            OnHiredWorker_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                h => { NinjaTycoon.Worker.OnHiredWorker += h; },
                h => { NinjaTycoon.Worker.OnHiredWorker -= h; }
            );
            OnFiredWorker_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
                h => { NinjaTycoon.Worker.OnFiredWorker += h; },
                h => { NinjaTycoon.Worker.OnFiredWorker -= h; }
            );
        }
        /// <summary>
        /// Per-instance hook called by both constructors; it does nothing.
        /// </summary>
        private void InitSubUnsub() {
        }
        public event EventHandler OnChangeActivity;



        // Instance Members

        /*
         *      Members
         * */
        public State state;
        public Activity activity;
        public string name;

        public IWorker iWorker;
        public V_ObjectInfo_NinjaTycoon_Building house;

        /// <summary>
        /// Created on first request to GetWorkerSpriteTexture and then reused.
        /// </summary>
        WorkerSprite workerSprite;
        public Texture2D GetWorkerSpriteTexture() {
            if (workerSprite == null) {
                workerSprite = new WorkerSprite();
            }

            return workerSprite.GetTexture();
        }

        /*
         *      Functions
         * */
        

        public void FireWorker() {
            // A worker busy at a building is taken off that building before leaving the roster.
            // Removing it shifts the save ids of every worker after it.
            if (this.state == State.Activity) {
                (this.activity as Activity.Building).building.RemoveWorker(this);
            }
            Worker.instanceList.Remove(this);
            OnFiredWorker?.Invoke(this, EventArgs.Empty);
        }
        
        public bool IsIdle() {
            return state == State.Idle;
        }
        /// <summary>
        /// Clears the activity, then raises the instance event before the static one.
        /// </summary>
        public void SetIdle() {
            state = State.Idle;
            activity = null;
            OnChangeActivity?.Invoke(this, EventArgs.Empty);
            OnAnyChangeActivity?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Replaces any earlier activity with a new building activity and raises the same two
        /// events in the same order.
        /// </summary>
        public void SetActivityBuilding(V_ObjectInfo_NinjaTycoon_Building building) {
            state = State.Activity;
            activity = new Activity.Building(building);
            OnChangeActivity?.Invoke(this, EventArgs.Empty);
            OnAnyChangeActivity?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Returns null when the worker is idle or its activity is not tied to a building.
        /// </summary>
        public V_ObjectInfo_NinjaTycoon_Building GetActivityBuilding() {
            if (activity != null && activity is Activity.Building) {
                return (activity as Activity.Building).building;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Any id outside the roster gives null, including the -1 that SaveId returns for a worker
        /// not in the list.
        /// </summary>
        public static Worker LoadId(int id) {
            if (id >= 0 && id < instanceList.Count) {
                return Worker.instanceList[id];
            } else {
                return null;
            }
        }
        /// <summary>
        /// IndexOf gives -1 when this worker is no longer in instanceList.
        /// </summary>
        public int SaveId() {
            return Worker.instanceList.IndexOf(this);
        }




        public static string Save_Single_Static(Worker single) {
            return single.Save_Single();
        }
        /// <summary>
        /// Field order must match the loading constructor: 0 state, 1 name, 2 house id or "-1", 3
        /// activity or empty, 4 position or zero when there is no iWorker.
        /// </summary>
        public string Save_Single() {
            string[] content = {
                MyUtils.SaveEnumAsStringInt(state),
                name,
                house == null ? "-1" : ""+house.SaveId(),
                activity == null ? "" : activity.Save_Single(),
                MyUtils.Save_Vector3(iWorker == null ? Vector3.zero : iWorker.GetPosition()),
            };
            return MyUtils.SaveStringWithEndpoints(content, "WORKERSINGLE");
        }

        public static Worker Load_Single(string save) {
            return new Worker(save);
        }




        // Constructors
        public Worker() {
            // Starts idle with a random name and spawns the worker's unit at a random spot near
            // the default spawn point.
            InitSubUnsub();

            state = State.Idle;
            activity = null;
            name = MyUtils.GetRandomNameNinja();
            // CreateWorker reads this worker's sprite texture before iWorker exists, which works
            // because GetWorkerSpriteTexture uses only workerSprite.
            V_ObjectLogic_NinjaTycoon_Worker logicRef = CreateWorker(this).GetLogic<V_ObjectLogic_NinjaTycoon_Worker>();

            iWorker = new IWorker_Class(this, logicRef);
        }
        /// <summary>
        /// Builds a worker from a WORKERSINGLE string written by Save_Single.
        /// </summary>
        private Worker(string save) {
            string[] content = MyUtils.LoadStringWithEndpoints(save, "WORKERSINGLE");

            InitSubUnsub();

            state = MyUtils.GetEnumFromStringInt<State>(content[0]);
            name = content[1];
            // The house stays null here and is set in the link pass below, after the load
            // finishes.
            house = null;
            activity = Activity.Load_Single(content[3]);

            // The flag is always true, so every loaded worker gets a world unit.
            bool createWorkerObject_EnsuresSaveCompatibility = true;
            if (createWorkerObject_EnsuresSaveCompatibility) {
                V_ObjectLogic_NinjaTycoon_Worker logicRef = CreateWorker(this).GetLogic<V_ObjectLogic_NinjaTycoon_Worker>();
                iWorker = new IWorker_Class(this, logicRef);
                // Moves the unit to the saved position now and again after 0.1 seconds through
                // FunctionTimer.
                iWorker.TeleportTo(MyUtils.Load_Vector3(content[4]));
                FunctionTimer.Create(() => {
                    iWorker.TeleportTo(MyUtils.Load_Vector3(content[4]));
                }, 0.1f);
            }

            // Runs later through LoadLinkReferences. It turns the saved house id back into a
            // building and, when an activity was loaded, gives the worker's building to iWorker.
            LoadLinkReferences += () => {
                house = V_ObjectInfo_NinjaTycoon_Building.LoadId(int.Parse(content[2]));
                if (this.activity != null) {
                    iWorker.SetActivityBuilding(GetActivityBuilding());
                }
            };
        }

        /*
         *      Worker
         * */
        static V_Object CreateWorker(Worker worker) {
            // Random.Range with ints excludes the max, so x falls between 490 and 559 and y is
            // fixed at -20.
            return CreateWorker(worker, new Vector3(525 + UnityEngine.Random.Range(-35, 35), -20));
        }
        static V_Object CreateWorker(Worker worker, Vector3 position) {
            // Walk speed 30, 100 health, the good team, the peasant sprite sheet and bare-hands
            // walk and idle animations.
            V_Object unitObject = CreateBasicUnit(position, Team.GetGood(), 30f, 100, SpriteHolder.instance.m_PeasantSpriteSheet, V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Walk"), V_AnimationSystem.UnitAnimType.GetUnitAnimType("dBareHands_Idle"));

            // Puts this worker's own texture on the body material in place of the shared sprite
            // sheet.
            unitObject.GetLogic<V_IObjectTransformBody>().GetBodyMaterial().mainTexture = worker.GetWorkerSpriteTexture();

            // The worker logic gets the walker, pathfinding, animation parts and the Worker
            // itself, and is added as active logic.
            V_ObjectLogic_NinjaTycoon_Worker logicRef = new V_ObjectLogic_NinjaTycoon_Worker(unitObject, unitObject.GetLogic<V_ObjectWalkerAnimated>(), unitObject.GetLogic<V_ObjectWalker_Pathfinding>(), unitObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), worker);
            unitObject.AddActiveLogic(logicRef);

            return unitObject;
        }
        static V_Object CreateBasicUnit(Vector3 spawnPosition, Team unitTeam, float walkerSpeed, int healthNumberAmount, Material materialSpriteSheet, V_AnimationSystem.UnitAnimType walkAnimType, V_AnimationSystem.UnitAnimType idleAnimType) {
            // Builds the unit from parts. A pathfinding walker owns the position, which the
            // transform, world position and death handler read through walker.GetPosition. The
            // skeleton draws through the body transform, and the health number feeds the kill
            // event, health display and death handling.
            V_Object unitObject = V_Object.CreateObject(V_Main.UpdateType.Unit);

            Transform t = GameObject.Instantiate<Transform>(SpriteHolder.instance.t_pfV_Unit_NinjaTycoon, spawnPosition, Quaternion.identity);

            V_IObjectWalker walker = new V_ObjectWalker_Pathfinding(spawnPosition, walkerSpeed, t.GetComponent<Seeker>());
            unitObject.AddRelatedObject(walker);

            unitObject.AddActiveLogic(new V_ObjectLogic_WalkerUpdater(walker));

            // The transform follows walker.GetPosition and signs itself on and off the late-update
            // list through the two V_Main functions passed in.
            V_IObjectTransform transform = new V_ObjectTransform_LateUpdate(t, walker.GetPosition, V_Main.RegisterOnLateUpdateList, V_Main.DeregisterOnLateUpdateList);
            unitObject.AddRelatedObject(transform);

            V_IObjectTransformBody transformBody = new V_ObjectTransformBody(t.Find("Body"), materialSpriteSheet);
            unitObject.AddRelatedObject(transformBody);

            unitObject.AddRelatedObject(new V_IUnitOverlapHandler_Class());

            // The skeleton converts body-local positions and sets the body mesh through the body
            // transform's methods.
            V_AnimationSystem.V_UnitSkeleton unitSkeleton = new V_AnimationSystem.V_UnitSkeleton(1f, transformBody.ConvertBodyLocalPositionToWorldPosition, transformBody.SetBodyMesh);
            unitObject.AddRelatedObject(unitSkeleton);
            unitObject.AddActiveLogic(new V_ObjectLogic_SkeletonUpdater(unitSkeleton));
            V_AnimationSystem.V_UnitAnimation unitAnimation = new V_AnimationSystem.V_UnitAnimation(unitSkeleton);
            unitObject.AddRelatedObject(unitAnimation);

            unitObject.AddRelatedObject(new V_IHasTeam_Class(unitTeam));

            unitObject.AddRelatedObject(new V_IHasWorldPosition_Class(walker.GetPosition));

            unitObject.AddRelatedObject(new V_ITarget_Actor_Class(unitObject, false, true));

            V_IHealthSystemNumber healthSystem = new V_HealthSystemNumber(healthNumberAmount);
            unitObject.AddRelatedObject(healthSystem);

            unitObject.AddRelatedObject(new V_EventOnKill(healthSystem, unitObject));

            unitObject.AddRelatedObject(new V_ObjectTransform_HealthSystemNumber(transform, healthSystem));

            unitObject.AddRelatedObject(new V_ITarget_Actee_Class(unitObject.GetPosition, unitObject.GetTeam(), true, false, true));
            unitObject.AddRelatedObject(new V_HealthSystem(healthSystem, null));
            // When health runs out, the death handler calls the unit's DestroySelf.
            unitObject.AddRelatedObject(new V_ObjectLogic_HandleDeath_Legacy(walker.GetPosition, null, healthSystem, unitObject.DestroySelf));

            // Added last as active logic, with both the walk and idle animation types.
            V_ObjectWalkerAnimated walkerAnimated = new V_ObjectWalkerAnimated(walker, unitAnimation, walkAnimType, idleAnimType);
            unitObject.AddActiveLogic(walkerAnimated);

            return unitObject;
        }
    }
}
