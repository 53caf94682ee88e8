/*
 * Keeps a static registry of every placed building. Init sets it up and CleanUp clears it.
 * Constructing a building ties it to the build grid, the time tick, the population cap and click
 * handling. On each tick a building repairs itself outside raids and then passes the tick to its
 * SubBuilding, whose variant supplies the type-specific behaviour such as resource output,
 * training, tower attacks, inspiration bonuses or construction. Other systems fill the
 * per-building worker and occupant lists. Saving writes buildings in registry order so list
 * indexes act as ids, and loading respawns them in that order before relinking workers and ninjas
 * through LoadLinkReferences.
 */
using System;
using System.Collections.Generic;
using CodeMonkey.Utils;
using UnityEngine;
using static NinjaTycoon;

/// <summary>
/// A NinjaTycoon building on the map: its object, type, health, workers and occupants. Clicking it
/// opens the window of its type.
/// </summary>
public class V_ObjectInfo_NinjaTycoon_Building {

    /// <summary>
    /// Registry of live buildings, in construction order. SaveId returns a building's index here,
    /// so removing a building shifts the ids of every later one. It is null until Init runs and
    /// after CleanUp, and most static queries below iterate it without checking.
    /// </summary>
    public static List<V_ObjectInfo_NinjaTycoon_Building> instanceList;
    public static event EventHandler OnNewBuilding;
    public static event EventHandler OnAnyBuildingDemolished;
    /// <summary>
    /// Wraps add and remove of the static OnNewBuilding event as a handler object. CleanUp nulls
    /// it, so Init has to create it again.
    /// </summary>
    public static MyUtils.EventHandlerClass.SubUnsubHandler OnNewBuilding_SubUnsub;

    public event EventHandler OnNeedsRepairsChanged;
    /// <summary>
    /// Per-building counterpart of OnNewBuilding_SubUnsub, created in the constructor.
    /// </summary>
    public MyUtils.EventHandlerClass.SubUnsubHandler OnNeedsRepairsChanged_SubUnsub;

    private const int HEALTH_MAX = 100;
    /// <summary>
    /// True only while FirstUpdate_Load respawns saved buildings; the constructor reads it to keep
    /// OnNewBuilding silent for them.
    /// </summary>
    private static bool loading;

    public V_Object vObject;
    public BuildingType buildingType;
    public SubBuilding subBuilding;
    public Visual visual;
    public V_IHealthSystemNumber healthSystemNumber;

    private List<Worker> workerList = new List<Worker>();
    private List<object> occupantList = new List<object>();
    /// <summary>
    /// Number of slots removed from the type's maximum by TryCloseOneWorkerSlot; it is written to
    /// and restored from the save.
    /// </summary>
    private int closedWorkerSlots;
    /// <summary>
    /// Cached "health below max" flag, so OnNeedsRepairsChanged fires only when the state actually
    /// flips.
    /// </summary>
    private bool needsRepairs;

    /// <summary>
    /// Resets only the static state; fields and events of existing building objects are left alone.
    /// </summary>
    public static void CleanUp() {
        instanceList = null;
        OnNewBuilding = null;
        OnAnyBuildingDemolished = null;
        OnNewBuilding_SubUnsub = null;
    }

    /// <summary>
    /// Must run before any building is constructed, because the constructor adds to instanceList.
    /// </summary>
    public static void Init() {
        instanceList = new List<V_ObjectInfo_NinjaTycoon_Building>();
        OnNewBuilding_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnNewBuilding += h, h => OnNewBuilding -= h);
    }

    /// <summary>
    /// The object must already stand at its position. Registering puts the building in the list,
    /// on the build grid and in the pop cap, then raises OnNewBuilding (not while loading a save).
    /// </summary>
    public V_ObjectInfo_NinjaTycoon_Building(V_Object vObject, BuildingType buildingType, SubBuilding subBuilding = null) {
        this.vObject = vObject;
        this.buildingType = buildingType;
        OnNeedsRepairsChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnNeedsRepairsChanged += h, h => OnNeedsRepairsChanged -= h);

        healthSystemNumber = new V_HealthSystemNumber(HEALTH_MAX);
        // Damage re-evaluates the repair flag right away; the healing side is handled in
        // OnTimeTick, which calls UpdateNeedsRepairs after each heal.
        healthSystemNumber.OnDamaged += (object sender, V_IHealthSystemNumber_Class.OnDamagedEventArgs e) => UpdateNeedsRepairs();
        vObject.AddRelatedObject(healthSystemNumber);
        vObject.AddRelatedObject(this);

        // Visual.Create reads only buildingType and, for the wood generator, the object's
        // transform, both set above. The result is null for types without a visual.
        visual = Visual.Create(this);
        // A subBuilding passed in, such as a construction area, wins over the type default. Create
        // returns null for types with no extra behaviour, hence the null check on the next line.
        this.subBuilding = subBuilding ?? SubBuilding.Create(buildingType);
        if (this.subBuilding != null) this.subBuilding.SetInfoBuilding(this);

        Transform transform = vObject.GetLogic<V_IObjectTransform>().GetTransform();
        transform.name = "Building_" + buildingType;
        // The collider covers the whole footprint: a 2x3 building gets a collider 2 by 3 grid
        // cells large.
        MyUtils.PosXY_Int quadrantSize = GetBuildingQuadrantSize(buildingType);
        BoxCollider2D boxCollider = transform.GetComponent<BoxCollider2D>();
        if (boxCollider != null) boxCollider.size = new Vector2(quadrantSize.x, quadrantSize.y) * BuildQuadrantSystem.quadrantSize;
        Button_Sprite button = transform.GetComponent<Button_Sprite>();
        if (button != null) button.ClickFunc = OnClick;

        // Grid registration depends on subBuilding already being set, because GetLowerLeftPosXY
        // takes its size from GetQuadrantSize. A construction area therefore occupies the cells of
        // its target building.
        instanceList.Add(this);
        BuildQuadrantSystem.AddInfoBuildingWithSize(GetLowerLeftPosXY(), this);
        TimeTickSystem.OnTimeTick += OnTimeTick;
        // Called after the building joins instanceList, as Demolish calls it again after removal.
        CalcPopCap();
        if (!loading) OnNewBuilding?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A construction area takes the cells of the building it constructs.
    /// </summary>
    public MyUtils.PosXY_Int GetQuadrantSize() =>
        GetBuildingQuadrantSize(subBuilding is SubBuilding.ConstructionArea constructionArea ? constructionArea.GetConstructingBuildingType() : buildingType);

    private MyUtils.PosXY_Int GetLowerLeftPosXY() {
        MyUtils.PosXY_Int size = GetQuadrantSize();
        // The object position is the footprint centre, so it is shifted back by half of (size
        // minus one) cells. For example, with a 3x2 size, a cell size of 10 and a centre at
        // (100,100), the offset is (2,1)*10/2 = (10,5), giving (90,95). A 1x1 building uses its
        // own centre cell.
        Vector3 lowerLeftCellCenter = vObject.GetPosition() - new Vector3(size.x - 1, size.y - 1) * BuildQuadrantSystem.quadrantSize / 2f;
        return BuildQuadrantSystem.GetSingle(lowerLeftCellCenter).GetPosXY();
    }

    /// <summary>
    /// Building types not listed in the switch do nothing when clicked.
    /// </summary>
    private void OnClick() {
        switch (buildingType) {
        case BuildingType.HouseNinja:
            Ninja.TryShowRecruitNinjaWindow(this);
            break;
        case BuildingType.HouseWorker:
            Worker.TryHireWorker(this);
            break;
        case BuildingType.TrainingField:
        case BuildingType.SpecialTrainingField:
            // The cast relies on training-field types holding a TrainingField, which
            // SubBuilding.Create gives them when no other subBuilding was passed in.
            V_Window_NinjaTycoon_TrainingSetup.Show((subBuilding as SubBuilding.TrainingField).skillTrainer, buildingType);
            break;
        case BuildingType.Library:
            V_Window_NinjaTycoon_Research.Show(this);
            break;
        case BuildingType.Blacksmith:
            V_Window_NinjaTycoon_Blacksmith.Show();
            break;
        }
    }

    /// <summary>
    /// Outside raids a damaged building is repaired by one point a tick.
    /// </summary>
    private void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
        // Repair is one point per tick and pauses during raids. For example, a building at 60 of
        // 100 health is whole again after 40 tick calls outside raids.
        if (needsRepairs && !Raid.IsActive()) {
            healthSystemNumber.Heal(null, 1);
            UpdateNeedsRepairs();
        }
        // The subBuilding gets its tick after repair, whether or not the building needed repairs.
        subBuilding?.OnTimeTick();
    }

    private void UpdateNeedsRepairs() {
        // A building at exactly its maximum health does not need repairs; any lower value does.
        bool needsRepairsNow = healthSystemNumber.GetHealth() < healthSystemNumber.GetHealthMax();
        if (needsRepairsNow != needsRepairs) {
            needsRepairs = needsRepairsNow;
            OnNeedsRepairsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public bool NeedsRepairs() => needsRepairs;

    /// <summary>
    /// Steps in order: stop ticking, leave the registry and the grid, idle the workers still
    /// assigned here, destroy the object, then recompute the pop cap and announce the demolition.
    /// Grid removal uses the same footprint rule as registration, so a construction area frees its
    /// target building's cells.
    /// </summary>
    public void Demolish() {
        TimeTickSystem.OnTimeTick -= OnTimeTick;
        instanceList.Remove(this);
        BuildQuadrantSystem.RemoveInfoBuildingWithSize(GetLowerLeftPosXY(), this);
        // Loops over a copy, so the loop stays valid even if SetIdle changes workerList through
        // RemoveWorker.
        foreach (Worker worker in new List<Worker>(workerList)) {
            if (worker.GetActivityBuilding() == this) worker.iWorker.SetIdle();
        }
        vObject.DestroySelf();
        CalcPopCap();
        OnAnyBuildingDemolished?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Units enter 25 units below the building centre. Attackers gather within 8 units of that
    /// point, in a random direction.
    /// </summary>
    public Vector3 GetEntryPosition() => vObject.GetPosition() + new Vector3(0, -25f);
    public Vector3 GetAttackPosition() => GetEntryPosition() + MyUtils.GetRandomDir() * 8f;

    #region Workers

    /// <summary>
    /// For example, a type allowing 4 workers with one closed slot accepts 3.
    /// </summary>
    private int GetWorkerMax() => GetBuildingWorkerMinMax(buildingType).max - closedWorkerSlots;

    /// <summary>
    /// A worker given another activity is not removed from its old building, so the list is
    /// pruned to the workers whose activity is still this building.
    /// </summary>
    public bool NeedsWorker() {
        // Pruning happens here, so workerList can briefly hold workers that have already moved on.
        workerList.RemoveAll(worker => worker.GetActivityBuilding() != this);
        return workerList.Count < GetWorkerMax();
    }

    public void AddWorker(Worker worker) {
        workerList.Add(worker);
        subBuilding?.OnWorkersChanged();
    }

    public void RemoveWorker(Worker worker) {
        workerList.Remove(worker);
        subBuilding?.OnWorkersChanged();
    }

    public bool TryCloseOneWorkerSlot() {
        // Slots stay at or above the type minimum. For example, with a minimum of 2 and a maximum
        // of 4, two closures succeed and the third returns false.
        if (GetWorkerMax() <= GetBuildingWorkerMinMax(buildingType).min) return false;
        closedWorkerSlots++;
        return true;
    }

    /// <summary>
    /// Counts only the workers that are at the building and working there.
    /// </summary>
    public int GetWorkingWorkerCount() {
        int count = 0;
        foreach (Worker worker in workerList) {
            // A worker counts only while it plays its building animation here, so workers still
            // walking to the building add nothing.
            if (worker.iWorker != null && worker.iWorker.IsDoingBuildingAnimation(this)) count++;
        }
        return count;
    }

    public float GetWorkerProductivity() {
        int max = GetBuildingWorkerMinMax(buildingType).max;
        // Divides by the full type maximum, not the reduced GetWorkerMax. For example, 2 workers
        // of 4 give 0.5 even with slots closed. Types that take no workers report 1.
        return max <= 0 ? 1f : workerList.Count * 1f / max;
    }

    public bool IsFunctioning() {
        // A building needs at least its minimum workers and full health to count as functioning,
        // so any damage switches it off until repaired.
        return workerList.Count >= GetBuildingWorkerMinMax(buildingType).min && !needsRepairs;
    }

    #endregion

    #region Occupants

    public void AddOccupant(object occupant) {
        // Adding the same occupant twice has no effect.
        if (!occupantList.Contains(occupant)) occupantList.Add(occupant);
    }

    private int GetOccupantMax() {
        switch (buildingType) {
        // Only the two house types have room; capacity comes from the NinjaTycoon pop-cap
        // constants.
        case BuildingType.HouseNinja: return POP_CAP_NINJA_INCREASE_PER_HOUSE;
        case BuildingType.HouseWorker: return POP_CAP_WORKER_INCREASE_PER_HOUSE;
        default: return 0;
        }
    }

    /// <summary>
    /// Picks the first house of the type in registry order that has a free place, and adds the
    /// occupant to it. It returns null when every such house is full. It does not look at whether
    /// the occupant already lives somewhere.
    /// </summary>
    private static V_ObjectInfo_NinjaTycoon_Building FindHouse(BuildingType houseType, object occupant) {
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            if (building.buildingType == houseType && building.occupantList.Count < building.GetOccupantMax()) {
                building.AddOccupant(occupant);
                return building;
            }
        }
        return null;
    }

    public static V_ObjectInfo_NinjaTycoon_Building FindHouseForNinja(Ninja ninja) => FindHouse(BuildingType.HouseNinja, ninja);
    public static V_ObjectInfo_NinjaTycoon_Building FindHouseForWorker(Worker worker) => FindHouse(BuildingType.HouseWorker, worker);

    private static void RemoveOccupant(object occupant) {
        // The null check lets units be removed after CleanUp has cleared the registry.
        if (instanceList == null) return;
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            // Removes the occupant from every building, so one call clears it wherever it was
            // listed.
            building.occupantList.Remove(occupant);
        }
    }

    public static void RemoveNinjaFromHouse(Ninja ninja) => RemoveOccupant(ninja);
    public static void RemoveWorkerFromHouse(Worker worker) => RemoveOccupant(worker);

    public static V_ObjectInfo_NinjaTycoon_Building GetHouseNinja(Ninja ninja) {
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            if (building.occupantList.Contains(ninja)) return building;
        }
        // Falls back to the ninja's own house field when no occupant list holds it, as before
        // LoadLinkReferences has run.
        return ninja.house;
    }

    #endregion

    public static List<V_ObjectInfo_NinjaTycoon_Building> GetBuildingList(BuildingType buildingType) {
        // Returns a fresh list, so callers may change it without touching the registry.
        List<V_ObjectInfo_NinjaTycoon_Building> list = new List<V_ObjectInfo_NinjaTycoon_Building>();
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            if (building.buildingType == buildingType) list.Add(building);
        }
        return list;
    }

    public static int GetAmountOfBuildingsInNeedOfRepairs() {
        int count = 0;
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            if (building.NeedsRepairs()) count++;
        }
        return count;
    }

    /// <summary>
    /// A random standing building; construction areas and fallen buildings are skipped.
    /// </summary>
    public static V_ObjectInfo_NinjaTycoon_Building GetRaiderBuildingTarget() {
        List<V_ObjectInfo_NinjaTycoon_Building> validList = new List<V_ObjectInfo_NinjaTycoon_Building>();
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            // Construction areas and buildings whose health system reports dead are never
            // targeted. The result is null when nothing qualifies.
            if (building.buildingType != BuildingType.ConstructionArea && !building.healthSystemNumber.IsDead()) validList.Add(building);
        }
        return validList.Count > 0 ? MyUtils.GetRandomItemFromList(validList) : null;
    }

    public static SubBuilding.Tower GetTowerWithNinja(Ninja ninja) {
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            // Returns the first tower in registry order manned by this ninja.
            if (building.subBuilding is SubBuilding.Tower tower && tower.GetNinja() == ninja) return tower;
        }
        return null;
    }

    public static SubBuilding.Tower GetEmptyTower() {
        foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
            // Returns the first tower in registry order without a ninja.
            if (building.subBuilding is SubBuilding.Tower tower && tower.GetNinja() == null) return tower;
        }
        return null;
    }

    #region Save/Load

    /// <summary>
    /// Returns -1 for a building no longer in instanceList, for example after Demolish.
    /// </summary>
    public int SaveId() => instanceList.IndexOf(this);

    public static V_ObjectInfo_NinjaTycoon_Building LoadId(int id) {
        // Any id outside the list, including -1, loads as null.
        if (id >= 0 && id < instanceList.Count) return instanceList[id];
        return null;
    }

    public static string Save() {
        return MyUtils.SaveStringWithEndpoints(new string[] {
            MyUtils.Save_List(instanceList, building => building.Save_Single(), "#BUILDINGLIST#"),
        }, "BUILDINGS");
    }

    /// <summary>
    /// Fields are type, position, health, closed slots, target type and progress. The last two are
    /// empty for ordinary buildings. FirstUpdate_Load reads them back by these positions.
    /// </summary>
    private string Save_Single() {
        SubBuilding.ConstructionArea constructionArea = subBuilding as SubBuilding.ConstructionArea;
        return MyUtils.SaveStringWithEndpoints(new string[] {
            MyUtils.SaveEnumAsStringInt(buildingType),
            MyUtils.Save_Vector3(vObject.GetPosition()),
            "" + healthSystemNumber.GetHealth(),
            "" + closedWorkerSlots,
            constructionArea != null ? MyUtils.SaveEnumAsStringInt(constructionArea.GetConstructingBuildingType()) : "",
            constructionArea != null ? "" + constructionArea.progress : "",
        }, "BUILDINGSINGLE");
    }

    /// <summary>
    /// Buildings are spawned again in saved order, so the saved ids stay valid. Occupants are
    /// linked after workers and ninjas have their houses back.
    /// </summary>
    public static void FirstUpdate_Load(string save) {
        string[] content = MyUtils.LoadStringWithEndpoints(save, "BUILDINGS");
        // A save without a buildings section spawns nothing and leaves the loading flag untouched.
        if (content.Length == 0) return;
        loading = true;
        foreach (string single in MyUtils.Load_List(content[0], s => s, "#BUILDINGLIST#")) {
            string[] c = MyUtils.LoadStringWithEndpoints(single, "BUILDINGSINGLE");
            BuildingType type = MyUtils.GetEnumFromStringInt<BuildingType>(c[0]);
            Vector3 position = MyUtils.Load_Vector3(c[1]);
            V_ObjectInfo_NinjaTycoon_Building building;
            if (type == BuildingType.ConstructionArea) {
                // A construction area is recreated from its target type, then its progress is
                // restored.
                building = V_GameHandlerLogic_NinjaTycoon.SpawnConstructionArea(MyUtils.GetEnumFromStringInt<BuildingType>(c[4]), position);
                (building.subBuilding as SubBuilding.ConstructionArea).progress = int.Parse(c[5]);
            } else {
                building = V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(type, position);
            }
            // Health is saved as a value and restored as damage. For example, a saved 70 becomes
            // 30 damage. Full health skips Damage, so only damaged buildings raise OnDamaged and
            // flag themselves for repair.
            int damage = HEALTH_MAX - int.Parse(c[2]);
            if (damage > 0) building.healthSystemNumber.Damage(null, damage);
            // Set after spawning, so closed slots come back even though the constructor starts
            // them at zero.
            building.closedWorkerSlots = int.Parse(c[3]);
        }
        loading = false;

        // Worker and occupant lists are not saved. They are rebuilt from each unit's house and
        // activity building once LoadLinkReferences runs, when those references have been
        // restored.
        LoadLinkReferences += () => {
            foreach (Worker worker in Worker.instanceList) {
                if (worker.house != null) worker.house.AddOccupant(worker);
                V_ObjectInfo_NinjaTycoon_Building activityBuilding = worker.GetActivityBuilding();
                if (activityBuilding != null) activityBuilding.AddWorker(worker);
            }
            foreach (Ninja ninja in Ninja.GetNinjaListInLevel()) {
                if (ninja.house != null) ninja.house.AddOccupant(ninja);
            }
        };
    }

    #endregion

    /// <summary>
    /// What a building of a given type does besides housing and workers.
    /// </summary>
    public abstract class SubBuilding {

        public V_ObjectInfo_NinjaTycoon_Building infoBuilding;

        public virtual void SetInfoBuilding(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
            this.infoBuilding = infoBuilding;
        }
        public virtual void OnTimeTick() { }
        public virtual void OnWorkersChanged() { }

        /// <summary>
        /// Types not listed, such as houses, the library or the blacksmith, get no subBuilding.
        /// </summary>
        public static SubBuilding Create(BuildingType buildingType) {
            switch (buildingType) {
            case BuildingType.GoldMine: return new Generator(Resource.Type.Gold);
            case BuildingType.WoodGenerator: return new Generator(Resource.Type.Wood);
            case BuildingType.HarvestStone: return new Generator(Resource.Type.Stone);
            case BuildingType.HarvestIron: return new Generator(Resource.Type.Iron);
            case BuildingType.TrainingField: return new TrainingField(SkillTrainer.Type.Basic);
            case BuildingType.SpecialTrainingField: return new TrainingField(SkillTrainer.Type.Spec);
            case BuildingType.Tower: return new Tower();
            case BuildingType.Inspire: return new Inspire();
            case BuildingType.BuildersHut: return new BuildersHut();
            default: return null;
            }
        }

        /// <summary>
        /// Every 10 ticks each worker busy at the building brings one unit of the resource.
        /// </summary>
        public class Generator : SubBuilding {
            private const int TICKS_PER_RESOURCE = 10;
            private Resource.Type resourceType;
            private int tick;

            public Generator(Resource.Type resourceType) {
                this.resourceType = resourceType;
            }

            /// <summary>
            /// The counter runs 1 to 10, then pays out and resets. For example, 3 working workers
            /// yield 3 units every 10th tick. The counter is not saved, so it starts again at zero
            /// after loading.
            /// </summary>
            public override void OnTimeTick() {
                tick++;
                if (tick < TICKS_PER_RESOURCE) return;
                tick = 0;
                int amount = infoBuilding.GetWorkingWorkerCount();
                if (amount > 0) AddResource(resourceType, amount);
            }
        }

        public class TrainingField : SubBuilding {
            public SkillTrainer skillTrainer;

            public TrainingField(SkillTrainer.Type type) {
                // The trainer starts at a tick modifier of 1. OnWorkersChanged sets its
                // productivity each time a worker is added or removed.
                skillTrainer = new SkillTrainer { type = type, progressTickIncreaseModifier = 1f };
            }

            public override void SetInfoBuilding(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
                base.SetInfoBuilding(infoBuilding);
                skillTrainer.infoBuilding = infoBuilding;
            }

            public override void OnWorkersChanged() {
                // Training speed follows staffing. For example, 1 of 4 workers gives the trainer a
                // productivity of 0.25.
                skillTrainer.SetProductivity(infoBuilding.GetWorkerProductivity());
            }
        }

        public class Tower : SubBuilding {
            private const float ATTACK_RANGE = 120f;
            private Ninja ninja;

            public void SetNinja(Ninja ninja) => this.ninja = ninja;
            public void ClearNinja() => ninja = null;
            public Ninja GetNinja() => ninja;

            /// <summary>
            /// Looks for the closest raider within 120 units of the building centre.
            /// </summary>
            public V_Object GetTargetObject() => Raid.GetClosestRaider(infoBuilding.vObject.GetPosition(), ATTACK_RANGE);
            public float GetAttackSpeed() => 1f;
            /// <summary>
            /// Each hit deals 25 damage, or 40 once Tower_2 research is unlocked.
            /// </summary>
            public int GetAttackDamage() => Research.IsUnlocked(Research.Type.Tower_2) ? 40 : 25;
        }

        public class Inspire : SubBuilding {
            public enum Bonus {
                CheaperCosts,
            }

            /// <summary>
            /// Each inspiring ninja gives 5%, up to 25%, while an Inspire building is working.
            /// </summary>
            public static float GetBonusEffect(Bonus bonus) {
                if (instanceList == null || Ninja.instanceList == null) return 0f;
                bool functioning = false;
                foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
                    // One functioning Inspire building is enough; extra ones do not stack.
                    if (building.buildingType == BuildingType.Inspire && building.IsFunctioning()) functioning = true;
                }
                if (!functioning) return 0f;
                int inspiringCount = 0;
                foreach (Ninja ninja in Ninja.instanceList) {
                    if (ninja.GetActiveActivity() is Ninja.NinjaActivity.Inspiring) inspiringCount++;
                }
                // For example, 3 inspiring ninjas give 0.15. Seven would give 0.35, which is
                // capped at 0.25.
                return Mathf.Min(inspiringCount * .05f, .25f);
            }
        }

        public class BuildersHut : SubBuilding {

            public bool HasActiveConstructionArea() => GetActiveConstructionArea() != null;

            /// <summary>
            /// Looks through all buildings, not just this hut's own, so every hut shares the first
            /// unfinished area in registry order.
            /// </summary>
            public ConstructionArea GetActiveConstructionArea() {
                foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
                    if (building.subBuilding is ConstructionArea constructionArea && !constructionArea.IsFullyBuilt()) return constructionArea;
                }
                return null;
            }

            public void OnWorkerArrivedAtConstructionArea(Worker worker) {
                // Nothing happens when no area is active; AddBuilder ignores a worker already
                // listed.
                GetActiveConstructionArea()?.AddBuilder(worker);
            }

            /// <summary>
            /// Sends every hut worker back through its activity, which leads to the active area if
            /// there is one, else to the hut.
            /// </summary>
            public static void ReassignAllBuilders() {
                foreach (V_ObjectInfo_NinjaTycoon_Building building in instanceList) {
                    if (building.buildingType != BuildingType.BuildersHut) continue;
                    // Iterates over a copy in case SetActivityBuilding changes workerList. A new
                    // activity assignment also lets NeedsWorker prune workers that moved
                    // elsewhere.
                    foreach (Worker worker in new List<Worker>(building.workerList)) {
                        worker.iWorker.SetActivityBuilding(building);
                    }
                }
            }
        }

        /// <summary>
        /// A placed building under construction: builders add one progress a tick each while
        /// hammering; when the progress reaches the type's construction time the area gives way
        /// to the finished building.
        /// </summary>
        public class ConstructionArea : SubBuilding {
            private BuildingType constructingBuildingType;
            public int progress;
            private List<Worker> builderList = new List<Worker>();

            public ConstructionArea(BuildingType constructingBuildingType) {
                this.constructingBuildingType = constructingBuildingType;
            }

            public BuildingType GetConstructingBuildingType() => constructingBuildingType;
            /// <summary>
            /// For example, with a construction time of 50, the area is done at progress 50 or
            /// more.
            /// </summary>
            public bool IsFullyBuilt() => progress >= GetBuildingConstructionTime(constructingBuildingType);

            public void AddBuilder(Worker worker) {
                if (!builderList.Contains(worker)) builderList.Add(worker);
            }

            public override void OnTimeTick() {
                // Once the area is fully built, later ticks do nothing.
                if (IsFullyBuilt()) return;
                foreach (Worker worker in builderList) {
                    // Progress grows by one per builder who is hammering here. For example, two
                    // hammering builders add 2 per tick. Listed builders who walked off add
                    // nothing.
                    if (worker.iWorker.IsDoingBuildingAnimation(infoBuilding)) progress++;
                }
                if (IsFullyBuilt()) {
                    // The position is read before Demolish destroys the object. Demolish also
                    // frees the grid cells, so the finished building can register on the same
                    // cells. Builders are then reassigned so they head to the next unfinished area
                    // or back to their hut.
                    Vector3 position = infoBuilding.vObject.GetPosition();
                    infoBuilding.Demolish();
                    V_GameHandlerLogic_NinjaTycoon.SpawnBuilding(constructingBuildingType, position);
                    BuildersHut.ReassignAllBuilders();
                }
            }
        }
    }

    /// <summary>
    /// Spots inside a building where workers and ninjas play their animations, by worker index.
    /// </summary>
    public abstract class Visual {
        private int nextWorkerIndex;
        private int workerIndexMax;

        public static Visual Create(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
            Visual visual;
            switch (infoBuilding.buildingType) {
            case BuildingType.WoodGenerator: visual = new Visual_WoodGenerator(infoBuilding); break;
            case BuildingType.HarvestStone: visual = new Visual_StoneHarvester(); break;
            case BuildingType.Library: visual = new Visual_Library(); break;
            case BuildingType.Blacksmith: visual = new Visual_Blacksmith(); break;
            case BuildingType.TrainingField: visual = new Visual_TrainingField(); break;
            case BuildingType.SpecialTrainingField: visual = new Visual_SpecialTrainingField(); break;
            case BuildingType.Inspire: visual = new Visual_Inspire(); break;
            case BuildingType.Hospital: visual = new Visual_Hospital(); break;
            default: return null;
            }
            // The maximum is at least 1, so the modulo in GetNextWorkerIndex never divides by
            // zero.
            visual.workerIndexMax = Mathf.Max(1, GetBuildingWorkerMinMax(infoBuilding.buildingType).max);
            return visual;
        }

        public int GetNextWorkerIndex() {
            int workerIndex = nextWorkerIndex;
            // Hands out indexes in a cycle. For example, with a maximum of 3 the sequence is 0, 1,
            // 2, 0.
            nextWorkerIndex = (nextWorkerIndex + 1) % workerIndexMax;
            return workerIndex;
        }
    }

    public class Visual_StoneHarvester : Visual { }
    public class Visual_Blacksmith : Visual { }
    public class Visual_TrainingField : Visual { }
    public class Visual_SpecialTrainingField : Visual { }
    public class Visual_Inspire : Visual { }
    public class Visual_Hospital : Visual { }

    public class Visual_Library : Visual {
        public class Bookshelf {
            public Vector3 accessPosition;
        }
        public class Table {
            public Vector3 accessPosition;
        }

        private Bookshelf[] bookshelfArr = {
            new Bookshelf { accessPosition = new Vector3(-20, 12) },
            new Bookshelf { accessPosition = new Vector3(0, 12) },
            new Bookshelf { accessPosition = new Vector3(20, 12) },
        };
        private Table[] tableArr = {
            new Table { accessPosition = new Vector3(-15, -10) },
            new Table { accessPosition = new Vector3(0, -10) },
            new Table { accessPosition = new Vector3(15, -10) },
        };

        /// <summary>
        /// Indexes wrap around the three spots. For example, worker index 4 gets bookshelf 1 and
        /// table 1.
        /// </summary>
        public Bookshelf GetBookshelf(int workerIndex) => bookshelfArr[workerIndex % bookshelfArr.Length];
        public Table GetTable(int workerIndex) => tableArr[workerIndex % tableArr.Length];
    }

    /// <summary>
    /// Three trees beside the lumber camp; a cut tree shows its small sprite and the next tree is
    /// handed out in turn.
    /// </summary>
    public class Visual_WoodGenerator : Visual {
        public class Tree {
            public Vector3 animationPosition;
            public V_AnimationSystem.UnitAnim workerUnitAnim;
            public SpriteRenderer spriteRenderer;
            public Sprite spriteGrown;
            public Sprite spriteCut;

            public void CutTree() {
                // Toggles between the two sprites, so cutting a cut tree shows it grown again.
                spriteRenderer.sprite = spriteRenderer.sprite == spriteCut ? spriteGrown : spriteCut;
            }
        }

        private Tree[] treeArr;
        private int nextTree;

        public Visual_WoodGenerator(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
            Transform parent = infoBuilding.vObject.GetLogic<V_IObjectTransform>().GetTransform();
            // The offset, grown and cut arrays are read with the same index and must stay the same
            // length.
            Vector3[] treeOffsetArr = { new Vector3(-22, 20), new Vector3(0, 26), new Vector3(22, 20) };
            Sprite[] grownArr = { NinjaTycoonInspectorContainer.i.s_Tree_13, NinjaTycoonInspectorContainer.i.s_Tree_23, NinjaTycoonInspectorContainer.i.s_Tree_33 };
            Sprite[] cutArr = { NinjaTycoonInspectorContainer.i.s_Tree_11, NinjaTycoonInspectorContainer.i.s_Tree_21, NinjaTycoonInspectorContainer.i.s_Tree_31 };
            treeArr = new Tree[treeOffsetArr.Length];
            for (int i = 0; i < treeArr.Length; i++) {
                GameObject treeGameObject = new GameObject("Tree_" + i, typeof(SpriteRenderer));
                treeGameObject.transform.SetParent(parent);
                treeGameObject.transform.localPosition = treeOffsetArr[i];
                SpriteRenderer spriteRenderer = treeGameObject.GetComponent<SpriteRenderer>();
                spriteRenderer.sprite = grownArr[i];
                treeArr[i] = new Tree {
                    animationPosition = treeOffsetArr[i] + new Vector3(-8, -6),
                    workerUnitAnim = V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleUp"),
                    spriteRenderer = spriteRenderer,
                    spriteGrown = grownArr[i],
                    spriteCut = cutArr[i],
                };
            }
        }

        public Tree GetTreeReadyToCut() {
            Tree tree = treeArr[nextTree];
            // Trees are handed out in turn, whatever state each tree's sprite is in.
            nextTree = (nextTree + 1) % treeArr.Length;
            return tree;
        }
    }
}
