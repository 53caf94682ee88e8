/*
 * Holds the park's shared state in static fields and drives the session around it. Init builds the
 * handlers, the pathfinding grid and the building quadrant system. FirstUpdate_New lays out a new
 * park's entrance, FirstUpdate_Load restores a save, and FirstUpdate_Late wires up data logging,
 * the park name display and the buildable area. Tick events hire transporters up to a player-set
 * minimum and warn when transporters run short, and research unlocks widen the build area. Items
 * are bought, spawned and sold through the Bank and the shared ItemsHandler, with nested
 * ParkDataLog keeping monthly statistics and nested Item wrapping a V_Item.
 */
using System.Collections.Generic;
using BattleRoyaleTycoon;
using UnityEngine;

namespace BattleRoyaleTycoon {

    public static partial class Park {

        /// <summary>
        /// Quadrant size handed to BuildingManager; it matches the 5f cell size Init gives the
        /// pathfinding grid and the decorations quadrant system.
        /// </summary>
        public const float BUILDING_QUADRANT_SIZE = 5f;

        /// <summary>
        /// Shared systems that Init replaces wholesale; they stay null until Init has run, so every
        /// other entry point depends on it.
        /// </summary>
        public static BuildingsHandler buildingsHandler;
        public static BuildingManager buildingManager;
        public static ParkPlacedObjectHandler parkPlacedObjectHandler;
        public static ItemsHandler itemsHandler;
        public static WorkerManager workerManager;
        public static V_IPathfinding pathfinding;
        public static WaitingQueueManager waitingQueueManager;
        public static WaitingQueueConnectionVisuals waitingQueueConnectionVisuals;
        public static ParkRating parkRating;
        public static BRT_ParkEnvironment parkEnvironment;
        public static DecorationsQuadrantSystem decorationsQuadrantSystem;
        public static ParkDataLog dataLog;
        public static BRT_Achievements achievements;

        private static VisualHandler visualHandler;

        public static string parkName;
        /// <summary>
        /// Player-chosen number of transporters that the 5-tick handler keeps hired; it changes
        /// only through the Increase/Decrease methods and Load, and it is saved with the park.
        /// </summary>
        private static int minTransporterCount;
        /// <summary>
        /// Latches to true once any building is open for guests; CanSpawnGuest never sets it back
        /// to false.
        /// </summary>
        private static bool canSpawnGuest;
        /// <summary>
        /// Tick at which the low-transporter warning last appeared; the next warning is held back
        /// until 900 seconds' worth of ticks have passed since then.
        /// </summary>
        private static int warningMessageLowTransportersTickMessageShown;
        /// <summary>
        /// Counts qualifying 5-tick events since the last warning; reaching 20 shows the warning
        /// and resets the count to zero.
        /// </summary>
        private static int warningMessageLowTransportersTickCount;

        /// <summary>
        /// CleanUp runs first so that subscribers to OnMinTransporterCountChanged from an earlier
        /// session are dropped before the wrapper is recreated. Every handler is then rebuilt, so
        /// Init must come before FirstUpdate, the load path and anything that reads these fields.
        /// </summary>
        public static void Init() {
            CleanUp();
            InitSubUnsub_Static();

            buildingsHandler = new BuildingsHandler();
            parkPlacedObjectHandler = new ParkPlacedObjectHandler();
            itemsHandler = new ItemsHandler();
            workerManager = new WorkerManager();
            waitingQueueManager = new WaitingQueueManager();
            // Built from the queue manager created on the line before, so these two lines must
            // stay in this order.
            waitingQueueConnectionVisuals = new WaitingQueueConnectionVisuals(waitingQueueManager);
            parkRating = new ParkRating();
            dataLog = new ParkDataLog();
            achievements = new BRT_Achievements();
            minTransporterCount = 0; // Default: 0
            // Starting the gate at tick 0 means the first warning can come once 900 seconds' worth
            // of ticks have passed.
            warningMessageLowTransportersTickMessageShown = 0;


            // Both the origin and the size are shifted by half a cell, (2.5, 2.5), before they are
            // passed to GridPathfinding.
            float cellSize = 5f;
            Vector3 gridOrigin = new Vector3(0, 0);
            Vector3 gridSize = new Vector3(1000, 1000);
            Vector3 cellOffset = new Vector3(cellSize, cellSize) * 0.5f;
            pathfinding = new GridPathfindingSystem.GridPathfinding(gridOrigin + cellOffset, gridSize + cellOffset, cellSize);
            pathfinding.SetAllWeight(500);

            // Receives the same pathfinding instance and grid bounds. Its base building quadrant
            // system is the one that VisualHandler, the building overlay and SetValid all work on.
            buildingManager = new BuildingManager(pathfinding, BUILDING_QUADRANT_SIZE, gridOrigin, gridSize);
            
            visualHandler = new VisualHandler(buildingManager, buildingManager.GetBaseBuildingQuadrantSystem(), false);
            decorationsQuadrantSystem = new DecorationsQuadrantSystem(5f, gridOrigin, gridSize);
            parkEnvironment = new BRT_ParkEnvironment(parkPlacedObjectHandler, decorationsQuadrantSystem);
            // Neither overlay instance is stored; any hookup they make happens inside their
            // constructors.
            new BRT_Overlay_Environment(parkEnvironment, decorationsQuadrantSystem);
            new BRT_Overlay_ParkBuilding(buildingManager.GetBaseBuildingQuadrantSystem());
        }

        /// <summary>
        /// These subscriptions start the periodic transporter hiring and the research-driven
        /// refresh of the build limits.
        /// </summary>
        public static void FirstUpdate() {
            TimeTickSystem.OnTimeTick_5 += TimeTickSystem_OnTimeTick_5;

            Research.OnResearchUnlocked += Research_OnResearchUnlocked;
        }

        /// <summary>
        /// A newly unlocked research may be a park size tier, so the buildable area is rebuilt from
        /// scratch.
        /// </summary>
        private static void Research_OnResearchUnlocked(object sender, System.EventArgs e) {
            SetValid();
        }

        /// <summary>
        /// Runs on every 5-tick event. A warning needs three things: 900 seconds' worth of ticks
        /// since the last warning, more than 30 workers and fewer than 5 transporters. The counter
        /// isn't reset when a condition fails, so the 20 qualifying events needn't be consecutive.
        /// For example, 35 workers with 3 transporters for 20 such ticks shows the message once,
        /// and then nothing more for another 900 seconds.
        /// </summary>
        private static void TimeTickSystem_OnTimeTick_5(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
            TestHireMinTransporterCount();

            if (TimeTickSystem.GetTime() >= warningMessageLowTransportersTickMessageShown + TimeTickSystem.GetTickFromSeconds(900f)
                && Worker.GetWorkerAmount() > 30 && TransportManager.GetWorkerAmount() < 5) {
                // Low transporter count
                warningMessageLowTransportersTickCount++;
                if (warningMessageLowTransportersTickCount >= 20) {
                    warningMessageLowTransportersTickMessageShown = TimeTickSystem.GetTime();
                    warningMessageLowTransportersTickCount = 0;
                    BRT_Window_AssistantMessage.Show(BRT_Localization.GetString(BRT_Localization.Key.TooFewTransporters));
                }
            }
        }

        /// <summary>
        /// New-game setup and the alternative to FirstUpdate_Load. It places entrance decorations
        /// and a statue, lays the ground tiles that GetRoamPosition later samples, and sets the
        /// default park name unless a name was already chosen.
        /// </summary>
        public static void FirstUpdate_New() {

            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_FlowerGarden, new MyUtils.PosXY_Int(96, 47), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_FlowerGarden, new MyUtils.PosXY_Int(106, 47), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Lamp_2, new MyUtils.PosXY_Int(94, 51), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Lamp_2, new MyUtils.PosXY_Int(108, 51), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Bush, new MyUtils.PosXY_Int(98, 56), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Bush, new MyUtils.PosXY_Int(103, 56), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Flag, new MyUtils.PosXY_Int(100, 61), BuildingObject.Dir.Down);
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Flag, new MyUtils.PosXY_Int(103, 61), BuildingObject.Dir.Down);

            // Read as a start and an extent, the tiles chain together without gaps: a 6-wide strip
            // from y 0 to 40, 24-wide bands at y 40–46 and 50–56 joined by side pieces, and a
            // 4-wide strip from y 56 to 70.
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(99, 0), new MyUtils.PosXY_Int(6, 37));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(99, 37), new MyUtils.PosXY_Int(6, 3));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(90, 40), new MyUtils.PosXY_Int(24, 6));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(90, 50), new MyUtils.PosXY_Int(24, 6));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(90, 46), new MyUtils.PosXY_Int(10, 4));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(104, 46), new MyUtils.PosXY_Int(10, 4));
            parkPlacedObjectHandler.AddGroundTile(new MyUtils.PosXY_Int(100, 56), new MyUtils.PosXY_Int(4, 14));
            // The statue sits at (100, 46), in the gap the two 10-wide side pieces leave between x
            // 100 and 104.
            parkEnvironment.AddObject(ParkPlacedObjectHandler.Type.Env_Statue, new MyUtils.PosXY_Int(100, 46), BuildingObject.Dir.Down);

            if (string.IsNullOrEmpty(parkName)) {
                parkName = "Shooty Land";
            }
            BRT_Window_Assistant.Show(BRT_Window_Assistant.AssistantType.Welcome);
        }

        /// <summary>
        /// Rebuilds the buildable area from scratch. It first marks everything valid, then carves
        /// out fixed border strips and one set of strips for each locked park-size tier. Only false
        /// calls follow the first true, so restrictions add up and the tightest locked tier wins.
        /// For example, with ParkSize unlocked but ParkSize_2 locked, the 40-wide side strips and
        /// everything from y 110 stay blocked. Because it starts over each time, an unlock can
        /// widen the area.
        /// </summary>
        private static void SetValid() {
            // Default
            buildingManager.GetBaseBuildingQuadrantSystem().SetValid(true, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(999, 999));
            // Fixed exclusions that apply whatever has been researched.
            buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(200, 40));
            buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(6, 200));
            buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(197, 0), new MyUtils.PosXY_Int(3, 200));

            if (!Research.IsUnlocked(Research.Type.ParkSize)) {
                // Can't Build on the sides
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(50, 999));
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(150, 0), new MyUtils.PosXY_Int(50, 999));
                // Can't Build on the north
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 90), new MyUtils.PosXY_Int(999, 999));
            }

            if (!Research.IsUnlocked(Research.Type.ParkSize_2)) {
                // Can't Build on the sides
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(40, 999));
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(160, 0), new MyUtils.PosXY_Int(40, 999));
                // Can't Build on the north
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 110), new MyUtils.PosXY_Int(999, 999));
            }


            if (!Research.IsUnlocked(Research.Type.ParkSize_3)) {
                // Can't Build on the sides
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 0), new MyUtils.PosXY_Int(25, 999));
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(175, 0), new MyUtils.PosXY_Int(25, 999));
                // Can't Build on the north
                buildingManager.GetBaseBuildingQuadrantSystem().SetValid(false, new MyUtils.PosXY_Int(0, 130), new MyUtils.PosXY_Int(999, 999));
            }
        }

        /// <summary>
        /// Loaded-game path and the alternative to FirstUpdate_New; Init must already have built
        /// the handlers that Load fills.
        /// </summary>
        public static void FirstUpdate_Load(string loadString) {
            Load(loadString);
        }

        /// <summary>
        /// Runs after either the new-game or the load path, so parkName and research state are
        /// settled before the name is displayed and SetValid computes the build area.
        /// </summary>
        public static void FirstUpdate_Late() {
            dataLog.SubscribeToEvents();
            parkRating.FirstUpdate_Late();

            BRT_Window_Info.SetParkName(parkName);
            // Puts the park name on the TextMesh of the map object named EntranceParkName.
            V_GameHandler.GetMapSpecials().Find("EntranceParkName").GetComponent<TextMesh>().text = parkName;

            Clock.OnNewMonth += Clock_OnNewMonth;
            SetValid();
        }

        private static void Clock_OnNewMonth(object sender, System.EventArgs e) {
            Sound_Manager.PlaySound(Sound_Manager.Sound.ChACheeng, default(Vector3), null);
        }

        #region OnMinTransporterCountChanged
        /// <summary>
        /// Raised with a null sender whenever the minimum transporter count changes; because it is
        /// static, subscribers stay attached until CleanUp.
        /// </summary>
        public static event System.EventHandler OnMinTransporterCountChanged;
        /// <summary>
        /// Wrapper holding the add and remove delegates for the event, built by
        /// InitSubUnsub_Static.
        /// </summary>
        public static MyUtils.EventHandlerClass.SubUnsubHandler OnMinTransporterCountChanged_SubUnsub;

        private static void InitSubUnsub_Static() {
            OnMinTransporterCountChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnMinTransporterCountChanged += h, h => OnMinTransporterCountChanged -= h);
        }

        /// <summary>
        /// Clears the wrapper and every subscriber of the static event; Init calls this before
        /// recreating the wrapper.
        /// </summary>
        public static void CleanUp() {
            OnMinTransporterCountChanged_SubUnsub = null;
            OnMinTransporterCountChanged = null;
        }
        #endregion

        public static int GetMinTransporterCount() {
            return minTransporterCount;
        }

        /// <summary>
        /// This method applies no bound; the next 5-tick check hires toward the new value.
        /// </summary>
        public static void IncreaseMinTransporterCount() {
            minTransporterCount++;

            if (OnMinTransporterCountChanged != null) OnMinTransporterCountChanged(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Lowering the minimum dismisses no one, because TestHireMinTransporterCount only ever
        /// tops the count up.
        /// </summary>
        public static void DecreaseMinTransporterCount() {
            minTransporterCount--;

            if (OnMinTransporterCountChanged != null) OnMinTransporterCountChanged(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Makes one attempt per missing transporter and rechecks the live count on each pass. With
        /// 2 transporters and a minimum of 5, the loop runs for i = 2, 3 and 4, so up to three
        /// hires. A purchase that fails leaves the shortfall for the next 5-tick event.
        /// </summary>
        private static void TestHireMinTransporterCount() {
            for (int i = TransportManager.GetWorkerAmount(); i < minTransporterCount; i++) {
                if (TransportManager.GetWorkerAmount() < minTransporterCount) {
                    // Still need more
                    TryHireWorker();
                }
            }
        }

        /// <summary>
        /// Money is spent before the worker is created, so a hire happens only when
        /// TrySpendGoldCost succeeds. The new worker is taken out of its worker holder and handed
        /// to TransportManager, whose worker count TestHireMinTransporterCount reads.
        /// </summary>
        private static void TryHireWorker() {
            // Can't add more right now, see if we can afford another worker
            GoldCost workerCost = Worker.GetWorkerCost();
            if (Bank.TrySpendGoldCost(workerCost)) {
                // Can afford to hire, Hire and add to Transport Manager
                Worker worker = workerManager.CreateWorker();
                worker.RemoveFromWorkerHolder();
                TransportManager.AddWorker(worker);
            }
        }

        /// <summary>
        /// Scans the full building list only until it finds a building open for guests; after that
        /// the cached true is returned with no scan. With no buildings the loop is skipped and the
        /// result is false.
        /// </summary>
        public static bool CanSpawnGuest() {
            if (!canSpawnGuest) {
                foreach (BaseBuildingComplete baseBuildingComplete in buildingsHandler.GetFullBuildingCompleteList()) {
                    if (baseBuildingComplete.IsOpenForGuests()) {
                        // Can spawn guest!
                        canSpawnGuest = true;
                        break;
                    }
                }
            }
            return canSpawnGuest;
        }

        #region Save/Load
        /// <summary>
        /// Gathers each subsystem's own save output, plus the minimum transporter count and the
        /// park name, into one object.
        /// </summary>
        private static SaveObject GetSaveObject() {
            return new SaveObject {
                buildingsHandlerSave = BuildingsHandler.SaveAllBuildings(),
                parkPlacedObjectHandlerSave = parkPlacedObjectHandler.Save(),
                workersSave = Worker.Save_Static(),
                guestsSave = Guest.Save_Static(),
                workerManagerSave = workerManager.Save(),
                transportManagerSave = TransportManager.Save(),
                itemsHandlerSave = itemsHandler.Save(),
                parkDataLogSave = dataLog.Save(),
                minTransporterCount = minTransporterCount,
                parkRatingSave = parkRating.Save(),
                parkName = parkName,
                achievementsSave = achievements.Save(),
            };
        }

        public static string Save() {
            return JsonUtility.ToJson(GetSaveObject());
        }

        /// <summary>
        /// Init must have run first, since this fills existing handler instances and passes the
        /// current pathfinding to workers and guests. itemsHandler is loaded before workerManager,
        /// TransportManager and the buildings. Item.LoadId treats a saved id as an index into the
        /// items list, so anything that restores item references needs that list filled first. A
        /// missing or empty name falls back to the same default that FirstUpdate_New uses.
        /// </summary>
        public static void Load(string saveJson) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            minTransporterCount = saveObject.minTransporterCount;

            Worker.Load_Static(saveObject.workersSave, pathfinding);
            Guest.Load_Static(saveObject.guestsSave, pathfinding);
            itemsHandler.Load(saveObject.itemsHandlerSave);
            workerManager.Load(saveObject.workerManagerSave);
            TransportManager.Load(saveObject.transportManagerSave);
            BuildingsHandler.LoadAllBuildings(saveObject.buildingsHandlerSave);
            parkPlacedObjectHandler.Load(saveObject.parkPlacedObjectHandlerSave);
            dataLog.Load(saveObject.parkDataLogSave);
            parkRating.Load(saveObject.parkRatingSave);
            parkName = saveObject.parkName;
            if (string.IsNullOrEmpty(parkName)) {
                parkName = "Shooty Land";
            }
            achievements.Load(saveObject.achievementsSave);
        }
        #endregion

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so x is 99 to 105, scaled by 5 to
        /// one of 495, 500 … 525 on y 0. The guest spawn and leave positions use the same rule.
        /// </summary>
        public static Vector3 GetWorkerSpawnPosition() {
            return new Vector3(UnityEngine.Random.Range(99, 106), 0) * 5f;
        }

        public static Vector3 GetGuestSpawnPosition() {
            return new Vector3(UnityEngine.Random.Range(99, 106), 0) * 5f;
        }

        public static Vector3 GetGuestLeavePosition() {
            return new Vector3(UnityEngine.Random.Range(99, 106), 0) * 5f;
        }

        /// <summary>
        /// Hands the caller's position to parkPlacedObjectHandler's random ground tile lookup.
        /// </summary>
        public static Vector3 GetRoamPosition(Vector3 fromPosition) {
            return parkPlacedObjectHandler.GetRandomGroundTilePosition(fromPosition);
        }

        /// <summary>
        /// Clamps the park rating to 30–60, then adds an integer from -5 to 4, since the upper
        /// bound is excluded. A rating of 80 clamps to 60 and gives 55–64; a rating of 10 gives
        /// 25–34.
        /// </summary>
        public static int GetGuestStartingHappiness() {
            return Mathf.Clamp(parkRating.GetRating(), 30, 60) + Random.Range(-5, 5);
        }

        /// <summary>
        /// Overload that discards the created item.
        /// </summary>
        public static bool TryBuyItem(V_Item.Type itemType) {
            Item item;
            return TryBuyItem(itemType, out item);
        }

        /// <summary>
        /// The price depends on how many items of that type already exist (see Item.GetGoldCost).
        /// The item is spawned only after the bank accepts the payment; on failure item is null.
        /// </summary>
        public static bool TryBuyItem(V_Item.Type itemType, out Item item) {
            GoldCost goldCost = Item.GetGoldCost(itemType);
            if (Bank.TrySpendGoldCost(goldCost)) {
                // Can afford
                item = SpawnItem(itemType);
                return true;
            } else {
                // Can't afford
                item = null;
                return false;
            }
        }

        public static Item SpawnItem(V_Item.Type itemType) {
            // A random direction scaled by a float from 0 to 13 places the item within 13 units of
            // (511.3, 65.7).
            Vector3 position = new Vector3(511.3f, 65.7f) + MyUtils.GetRandomDir() * Random.Range(0f, 13f);
            return SpawnItem(itemType, position);
        }

        /// <summary>
        /// Creates and shows the item, then queues a task factory with TransportManager. The lambda
        /// returns null instead of a task when the item can't be transported or no warehouse has a
        /// free slot. It captures worldPosition, so the closest warehouse is measured from the
        /// spawn point, not from where the item is when the lambda runs.
        /// </summary>
        public static Item SpawnItem(V_Item.Type itemType, Vector3 worldPosition) {
            Item parkItem = CreateItem(itemType, worldPosition);

            TransportManager.EnqueueTask(() => {
                if (!parkItem.CanBeTransported()) return null;
                Warehouse warehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(worldPosition);
                if (warehouse == null || !warehouse.itemSlotContainer.CanAddItem()) return null;
                return TransportManager.Task.ItemToPosition.CreateTakeAndAdd<SimpleItem>(parkItem, warehouse.itemSlotContainer.AddItem);
            });
            return parkItem;
        }

        private static Item CreateItem(V_Item.Type itemType, Vector3 worldPosition) {
            V_Item vitem = V_Item.Create(itemType, worldPosition);
            // AddItem registers the new V_Item and returns the Item wrapper, which is then made
            // visible.
            Item parkItem = itemsHandler.AddItem(vitem);
            parkItem.ShowVisual();
            return parkItem;
        }

        /// <summary>
        /// Sells only if the handler removes an item of that type. The refund is half of the price
        /// Item.GetGoldCost gives once the removal has happened, rounded to an int. For example, if
        /// one pistol is still counted, the price is (100 + 5) × 100 = 10500 and the refund is
        /// 5250.
        /// </summary>
        public static bool TrySellItem(V_Item.Type itemType) {

            if (itemsHandler.TryRemoveItem(itemType)) {
                GoldCost goldCost = Item.GetGoldCost(itemType);
                goldCost.amount = Mathf.RoundToInt(goldCost.amount * .5f);
                Bank.AddGoldAmount(goldCost);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Monthly statistics. Each list holds one entry per month, and its last element is the
        /// current month, which the event handlers and the 50-tick refresh write to.
        /// </summary>
        public class ParkDataLog : DataLog {

            public List<int> guestsEnteredParkCount;
            public List<int> guestsEntertainedCount;
            public List<int> guestsInsideParkCount;
            public List<int> guestsLeftParkCount;
            public List<int> guestsLeftHapinessAmount;
            public List<int> guestsLeftHapinessAvg;
            public List<int> guestsAvgHapiness;
            public List<int> parkRating;
            public List<GoldCost> revenue;
            public List<int> bankBalance;

            /// <summary>
            /// Starts every series with one zero entry so the last-element indexing in the update
            /// methods has a slot to write to.
            /// </summary>
            protected override void Setup_Custom() {
                guestsEnteredParkCount = new List<int> { 0 };
                guestsEntertainedCount = new List<int> { 0 };
                guestsInsideParkCount = new List<int> { 0 };
                guestsLeftParkCount = new List<int> { 0 };
                guestsLeftHapinessAmount = new List<int> { 0 };
                guestsLeftHapinessAvg = new List<int> { 0 };
                guestsAvgHapiness = new List<int> { 0 };
                parkRating = new List<int> { 0 };
                revenue = new List<GoldCost> { new GoldCost(0) };
                bankBalance = new List<int> { 0 };
            }

            /// <summary>
            /// Opens a new month. Counters start at zero, while snapshot values (guests inside,
            /// average happiness, rating, bank balance) start from their current readings and are
            /// kept fresh by the 50-tick handler.
            /// </summary>
            protected override void Clock_OnNewMonth_Custom() {
                guestsEnteredParkCount.Add(0);
                guestsEntertainedCount.Add(0);
                guestsInsideParkCount.Add(Guest.GetGuestAmount());
                guestsLeftParkCount.Add(0);
                guestsLeftHapinessAmount.Add(0);
                guestsLeftHapinessAvg.Add(0);
                guestsAvgHapiness.Add(Mathf.RoundToInt(Guest.GetAvgHappiness()));
                parkRating.Add(Park.parkRating.GetRating());
                revenue.Add(new GoldCost(0));
                bankBalance.Add((int)Bank.GetGoldAmount());
            }

            /// <summary>
            /// The subscriptions use anonymous lambdas, so they can't be removed one by one.
            /// Calling this more than once would count each event once per subscription, so it
            /// belongs in FirstUpdate_Late only.
            /// </summary>
            public void SubscribeToEvents() {
                Guest.OnGuestCreated += (object sender, System.EventArgs e) => {
                   AddGuestEntered();
                };
                Guest.OnGuestDestroyed += (object sender, System.EventArgs e) => {
                    // The destroyed guest arrives as the sender, and its happiness at that moment
                    // feeds the leaving averages.
                    Guest guest = sender as Guest;
                    AddGuestLeft(guest.happiness.amount);
                };
                Bank.OnGoldAmountAdded += (object sender, System.EventArgs e) => {
                    // Bank passes the added amount as the sender, boxed as an int. It is added to
                    // the current month's revenue through GoldCost's + operator, and the result is
                    // written back into the list slot.
                    revenue[revenue.Count - 1] += (int)sender;
                    TriggerOnDataChanged();
                };
                BaseBuildingComplete.OnAnyGuestLeftBuilding += (object sender, System.EventArgs e) => {
                    AddGuestEntertained();
                };
                TimeTickSystem.OnTimeTick_50 += TimeTickSystem_OnTimeTick_50;
            }

            /// <summary>
            /// Overwrites only the current month's snapshot values; earlier months keep what they
            /// held when the month ended.
            /// </summary>
            private void TimeTickSystem_OnTimeTick_50(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
                bankBalance[bankBalance.Count - 1] = (int)Bank.GetGoldAmount();
                parkRating[parkRating.Count - 1] = Park.parkRating.GetRating();
                guestsAvgHapiness[guestsAvgHapiness.Count - 1] = Mathf.RoundToInt(Guest.GetAvgHappiness());
                guestsInsideParkCount[guestsInsideParkCount.Count - 1] = Guest.GetGuestAmount();
            }

            public void AddGuestEntered() {
                guestsEnteredParkCount[guestsEnteredParkCount.Count - 1]++;
                TriggerOnDataChanged();
            }

            public void AddGuestEntertained() {
                guestsEntertainedCount[guestsEntertainedCount.Count - 1]++;
                TriggerOnDataChanged();
            }

            /// <summary>
            /// A running sum is kept so the average can be recomputed each time. The count was just
            /// incremented, so the divisor is at least 1. Integer division truncates: happiness
            /// values of 50, 60 and 75 give a sum of 185, a count of 3 and an average of 61.
            /// </summary>
            public void AddGuestLeft(int happinessAmount) {
                guestsLeftParkCount[guestsLeftParkCount.Count - 1]++;
                guestsLeftHapinessAmount[guestsLeftHapinessAmount.Count - 1] += happinessAmount;
                guestsLeftHapinessAvg[guestsLeftHapinessAvg.Count - 1] =
                    guestsLeftHapinessAmount[guestsLeftHapinessAmount.Count - 1] / guestsLeftParkCount[guestsLeftParkCount.Count - 1];
                TriggerOnDataChanged();
            }

            /// <summary>
            /// The save object receives the list references, not copies.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    guestsEnteredParkCount = guestsEnteredParkCount,
                    guestsEntertainedCount = guestsEntertainedCount,
                    guestsInsideParkCount = guestsInsideParkCount,
                    guestsLeftParkCount = guestsLeftParkCount,
                    guestsLeftHapinessAmount = guestsLeftHapinessAmount,
                    guestsLeftHapinessAvg = guestsLeftHapinessAvg,
                    guestsAvgHapiness = guestsAvgHapiness,
                    parkRating = parkRating,
                    revenue = revenue,
                    bankBalance = bankBalance,
                };
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// A save that lacks guestsEntertainedCount, or holds it empty, gets a single zero
            /// month so the last-element index in AddGuestEntertained works. The loaded lists then
            /// replace the current ones outright.
            /// </summary>
            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                if (saveObject.guestsEntertainedCount == null || saveObject.guestsEntertainedCount.Count == 0) {
                    saveObject.guestsEntertainedCount = new List<int> { 0 };
                }
                this.guestsEnteredParkCount = saveObject.guestsEnteredParkCount;
                this.guestsEntertainedCount = saveObject.guestsEntertainedCount;
                this.guestsInsideParkCount = saveObject.guestsInsideParkCount;
                this.guestsLeftParkCount = saveObject.guestsLeftParkCount;
                this.guestsLeftHapinessAmount = saveObject.guestsLeftHapinessAmount;
                this.guestsLeftHapinessAvg = saveObject.guestsLeftHapinessAvg;
                this.guestsAvgHapiness = saveObject.guestsAvgHapiness;
                this.parkRating = saveObject.parkRating;
                this.revenue = saveObject.revenue;
                this.bankBalance = saveObject.bankBalance;
            }

            /// <summary>
            /// JsonUtility serialises public fields of a Serializable type, so this struct mirrors
            /// the log's lists field for field.
            /// </summary>
            [System.Serializable]
            private struct SaveObject {
                public List<int> guestsEnteredParkCount;
                public List<int> guestsEntertainedCount;
                public List<int> guestsInsideParkCount;
                public List<int> guestsLeftParkCount;
                public List<int> guestsLeftHapinessAmount;
                public List<int> guestsLeftHapinessAvg;
                public List<int> guestsAvgHapiness;
                public List<int> parkRating;
                public List<GoldCost> revenue;
                public List<int> bankBalance;

            }
        }

        /// <summary>
        /// Pairs a V_Item with park-side state: whether it is available, a tick until which it
        /// can't be transported, and the IItemsHandler currently responsible for it, which
        /// SetItemHandler can swap.
        /// </summary>
        public class Item {

            /// <summary>
            /// Implemented by whatever currently owns an item; TakeItemFromSlot and
            /// CanBeTransported defer to it.
            /// </summary>
            public interface IItemsHandler {
                void TakeItemFromSlot(Item item);
                bool CanBeTransported(Item item);
            }

            private V_Item vItem;
            private IItemsHandler itemsHandler;
            /// <summary>
            /// Starts false, so a new or loaded Item can't be transported until SetAvailable(true)
            /// is called.
            /// </summary>
            private bool available;
            /// <summary>
            /// Absolute tick at which the busy period ends, not a duration; 0 means no busy period.
            /// </summary>
            private int busyCannotBeTransportedTickTimer;
            public Item(V_Item vItem, IItemsHandler itemsHandler) {
                this.vItem = vItem;
                this.itemsHandler = itemsHandler;
            }

            #region Static
            /// <summary>
            /// The price grows with the number of items of that type already counted by the park's
            /// ItemsHandler, and unlisted types fall through to the pistol formula. For example, a
            /// Rifle_2 with 3 already owned costs (400 + 3 × 20) × 100 = 46000.
            /// </summary>
            public static GoldCost GetGoldCost(V_Item.Type itemType) {
                int itemTypeCost = Park.itemsHandler.GetItemCountOfType(itemType);
                switch (itemType) {
                    default:
                    case V_Item.Type.Pistol: return new GoldCost((int)(100 + (itemTypeCost * 5)) * 100);
                    case V_Item.Type.Shotgun: return new GoldCost((int)(200 + (itemTypeCost * 10)) * 100);
                    case V_Item.Type.Rifle: return new GoldCost((int)(300 + (itemTypeCost * 15)) * 100);
                    case V_Item.Type.Pistol_2: return new GoldCost((int)(200 + (itemTypeCost * 10)) * 100);
                    case V_Item.Type.Shotgun_2: return new GoldCost((int)(300 + (itemTypeCost * 15)) * 100);
                    case V_Item.Type.Rifle_2: return new GoldCost((int)(400 + (itemTypeCost * 20)) * 100);
                    case V_Item.Type.Pistol_3: return new GoldCost((int)(300 + (itemTypeCost * 15)) * 100);
                    case V_Item.Type.Shotgun_3: return new GoldCost((int)(400 + (itemTypeCost * 20)) * 100);
                    case V_Item.Type.Rifle_3: return new GoldCost((int)(500 + (itemTypeCost * 25)) * 100);
                }
            }
            #endregion

            /// <summary>
            /// Ids are positions in the ItemsHandler list, so they stay valid only while that
            /// list's order is unchanged. An item that isn't in the list gets -1 from IndexOf.
            /// </summary>
            public int SaveId() {
                return Park.itemsHandler.SaveId(this);
            }

            public static Item LoadId(int id) {
                return Park.itemsHandler.LoadId(id);
            }

            #region Save/Load
            [System.Serializable]
            private struct SaveObject {
                public string vItemSave;
            }

            private SaveObject GetSaveObject() {
                return new SaveObject {
                    vItemSave = vItem.Save(),
                };
            }

            public static string Save_Static(Item item) {
                return item.Save();
            }

            public string Save() {

                return JsonUtility.ToJson(GetSaveObject());
            }

            /// <summary>
            /// The second output of V_Item.Load_Static is discarded. The visual is shown at once,
            /// and availability is left false.
            /// </summary>
            public static Item Load_Static(string saveJson, IItemsHandler itemsHandler) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                V_Item vItem;
                vItem = V_Item.Load_Static(saveObject.vItemSave, out _);

                Item item = new Item(vItem, itemsHandler);

                item.ShowVisual();

                return item;
            }
            #endregion

            public bool IsAvailable() {
                return available;
            }

            public void SetAvailable(bool set) {
                available = set;
            }

            public void TakeItemFromSlot() {
                itemsHandler.TakeItemFromSlot(this);
            }

            public bool CanBeTransported() {
                // It can only be transported if:
                return IsAvailable()
                    && itemsHandler.CanBeTransported(this)
                    && GetRemainingBusyTickTimer() <= 0;
            }

            /// <summary>
            /// Stores the current tick plus the duration; at tick 1000, the default 200 keeps the
            /// item busy until tick 1200.
            /// </summary>
            public void SetBusyCannotBeTransportedTickTimer(int tickAmount = 200) {
                busyCannotBeTransportedTickTimer = TimeTickSystem.GetTime() + tickAmount;
            }

            public void ClearBusyCannotBeTransportedTickTimer() {
                busyCannotBeTransportedTickTimer = 0;
            }

            /// <summary>
            /// Clamped at zero. If set at tick 1000 with 200, this returns 50 at tick 1150 and 0
            /// from tick 1200 on; after Clear it returns 0 for any non-negative time.
            /// </summary>
            public int GetRemainingBusyTickTimer() {
                int remainingTick = busyCannotBeTransportedTickTimer - TimeTickSystem.GetTime();
                if (remainingTick < 0) remainingTick = 0;
                return remainingTick;
            }

            #region Visual
            public V_Item GetVItem() { return vItem; }

            public float GetDurabilityPercent() {
                return GetVItem().GetDurabilityPercent();
            }
            #endregion

            public int GetTier() {
                return V_Item.GetWeaponTier(GetItemType());
            }

            public IItemsHandler GetItemsHandler() {
                return itemsHandler;
            }

            public void SetItemHandler(IItemsHandler itemsHandler) {
                this.itemsHandler = itemsHandler;
            }

            public V_Item.Type GetItemType() {
                return vItem.GetItemType();
            }

            public Vector3 GetPosition() {
                return vItem.GetPosition();
            }

            public void SetPosition(Vector3 vec) {
                vItem.SetPosition(vec);
            }

            public bool IsItemBeingHeld() {
                return vItem.IsItemBeingHeld();
            }

            /// <summary>
            /// The holder is told first, then the V_Item attaches itself to it.
            /// </summary>
            public void GrabItem(V_ItemHolder itemHolder) {
                itemHolder.ItemGrabbed(this);
                vItem.GrabItem(itemHolder);
            }

            public void DropItem() {
                // The current holder is looked up and notified before vItem.DropItem runs.
                if (vItem.IsItemBeingHeld()) vItem.GetItemHolder().ItemDropped(this);
                vItem.DropItem();
            }

            public void DropItem(Vector3 pos) {
                if (vItem.IsItemBeingHeld()) vItem.GetItemHolder().ItemDropped(this);
                vItem.DropItem(pos);
            }

            public void SetItemHolderOffsetPosition(Vector3 itemHolderOffset) {
                vItem.SetItemHolderOffsetPosition(itemHolderOffset);
            }

            #region Visual
            public void ShowVisual() {
                vItem.ShowVisual(this);
            }

            public void HideVisual() {
                vItem.HideVisual();
            }

            public string GetNameString() {
                return vItem.GetNameString();
            }
            #endregion
        }

        public partial class ItemsHandler : Item.IItemsHandler {
            #region OnItemAdded
            public event System.EventHandler OnItemAdded;
            public MyUtils.EventHandlerClass.SubUnsubHandler OnItemAdded_SubUnsub;

            public ItemsHandler() {
                // The SubUnsub wrapper stores add and remove delegates for OnItemAdded.
                OnItemAdded_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnItemAdded += h, h => OnItemAdded -= h);
                itemList = new List<Item>();
            }
            #endregion

            /// <summary>
            /// Order matters, because SaveId and LoadId use list positions as ids.
            /// </summary>
            private List<Item> itemList;

            public int SaveId(Item item) {
                return itemList.IndexOf(item);
            }

            /// <summary>
            /// The List indexer throws for an id outside the list, including -1.
            /// </summary>
            public Item LoadId(int id) {
                return itemList[id];
            }

            public Item GetFirstItem() {
                // Throws when the list is empty.
                return itemList[0];
            }
            


        }
    }
}
