/*
 * Runs one arena building as a state machine: it waits for workers, then for items, lets workers
 * do set-up tasks, then fills with paying guests until every spawn position is taken, runs a
 * fight, and has workers clean up before starting again. Workers, items and guest arrivals each
 * trigger the next transition through callbacks and events, not through polling. While the state
 * is Active, a per-frame update drives the fight handler chosen for the game mode. Each fight's
 * results feed the arena rating. Static helpers check whether a footprint is a legal arena size
 * for a game mode, given the research that has been unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;
using System.Linq;

namespace BattleRoyaleTycoon {
    
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        /// <summary>
        /// Area limits in tiles (width times height) for each game mode. The unlocked research
        /// picks which cap applies in CanBuild and GetValidBuildingValues.
        /// </summary>
        public const int DUEL_ARENA_SIZE_MAX_SMALL = 550;
        public const int DUEL_ARENA_SIZE_MAX_MEDIUM = 1000;

        public const int CTF_ARENA_SIZE_MAX_SMALL = 800;
        public const int CTF_ARENA_SIZE_MAX_MEDIUM = 1500;
        public const int CTF_ARENA_SIZE_MAX_LARGE = 2200;
        
        public const int TDM_ARENA_SIZE_MAX_MEDIUM = 1500;
        public const int TDM_ARENA_SIZE_MAX_LARGE = 2200;

        public const int BR_ARENA_SIZE_MAX_MEDIUM = 2200;
        public const int BR_ARENA_SIZE_MAX_LARGE = 3000;
        
        public GameMode gameMode;       // Arena GameMode
        
        /// <summary>
        /// Durability threshold passed to the items handler when it sends worn items away, on the
        /// periodic tick and on entering WaitingForItems.
        /// </summary>
        private float minDurabilityPercent = .1f;

        private int spendDurabilityAmount = 28;        // amount of durability an item spends after a match (Durability decreased after a match)
                
        /// <summary>
        /// Guests and workers are each kept as a tuple that pairs the entity with the arena AI
        /// logic attached to it, so that logic can later be detached and destroyed.
        /// </summary>
        private List<GuestTuple> guestTupleList;        private List<WorkerTuple> workerTupleList;        private ArenaSpawnPositions arenaSpawnPositions;
        /// <summary>
        /// Current lifecycle phase. Most transitions go through SetState, which raises
        /// OnStateChanged.
        /// </summary>
        private State state;
        private V_IPathfinding pathfinding;
        private BuildingQuadrantSystem buildingQuadrantSystem;
        private ArenaBuildingManager buildingManager;
        private ArenaDesireMap arenaDesireMap;
        private GoldCost goldCost;
        private DecorationsQuadrantSystem decorationsQuadrantSystem;
        private DecorationsHandler decorationsHandler;
        private ArenaFightHandler arenaFightHandler;
        private MapUsageQuadrantSystem mapUsageQuadrantSystem;
        private ItemsHandler itemsHandler;
        private Vector3 entrancePosition;
        private Vector3 exitPosition;
        private V_Object arenaObject;
        private BuildingWeaponType buildingWeaponType;
        private DataLog dataLog;
        private ArenaPlacedItemsHandler arenaPlacedItemsHandler;
        private EnvironmentHandler environmentHandler;

        /// <summary>
        /// Accumulates per-fight scores. EndArenaFight adds to it, so it must be assigned before a
        /// fight ends.
        /// </summary>
        public ArenaRating arenaRating;

        public event System.EventHandler OnCanReceiveGuests;

        public event System.EventHandler OnWorkerAdded;
                
        public event System.EventHandler<GuestEventArgs> OnGuestLeft;

        /// <summary>
        /// Private hook used by the set-up phase to unsubscribe its temporary handlers on the next
        /// state change.
        /// </summary>
        private event System.EventHandler OnStateChanged;

        /// <summary>
        /// The arena is built with an empty roster and empty lists, and it subscribes to the global
        /// time tick and to its own per-frame update object.
        /// </summary>
        private Arena(V_IPathfinding pathfinding, BuildingQuadrantSystem buildingQuadrantSystem, ArenaBuildingManager buildingManager, GameMode.Type gameModeType, ArenaDesireMap arenaDesireMap, GoldCost goldCost, BuildingWeaponType buildingWeaponType, DataLog dataLog) {
            this.pathfinding = pathfinding;
            this.buildingQuadrantSystem = buildingQuadrantSystem;
            this.buildingManager = buildingManager;
            this.arenaDesireMap = arenaDesireMap;
            this.goldCost = goldCost;
            this.buildingWeaponType = buildingWeaponType;
            this.dataLog = dataLog;

            // The environment grid copies the building grid's quadrant size and bounds, so both
            // grids share coordinates.
            environmentHandler = new EnvironmentHandler(new EnvironmentQuadrantSystem(buildingQuadrantSystem.GetQuadrantSize(), buildingQuadrantSystem.GetMinXY(), buildingQuadrantSystem.GetMaxXY()));

            // Entrance and exit both start at the lower-left corner until they are set separately
            // or loaded.
            SetEntrancePosition(buildingQuadrantSystem.GetLowerLeftPosition());     // Set entrance to lower left building corner
            SetExitPosition(buildingQuadrantSystem.GetLowerLeftPosition());         // Set exit to lower left building corner

            // Decorations use a coarser grid with a quadrant size of 30, spread over the same
            // bounds as the building.
            decorationsQuadrantSystem = new DecorationsQuadrantSystem(10*3,buildingQuadrantSystem.GetMinXY(), buildingQuadrantSystem.GetMaxXY());

            arenaSpawnPositions = new ArenaSpawnPositions();
            itemsHandler = new ItemsHandler(this, buildingWeaponType);

            guestTupleList = new List<GuestTuple>();
            workerTupleList = new List<WorkerTuple>();

            mapUsageQuadrantSystem = MapUsageQuadrantSystem.Create(buildingQuadrantSystem.GetMinXY(), buildingQuadrantSystem.GetMaxXY());
            arenaPlacedItemsHandler = new ArenaPlacedItemsHandler();
            
            // This runs before gameMode exists. That is only harmless because the worker list is
            // still empty here, so TryWaitForItems does nothing and never reaches TryStartSetUp,
            // which reads gameMode.
            SetStateWaitingForWorkers();

            // The game mode is sized from the building footprint, so a larger arena gets a
            // differently sized mode.
            gameMode = GameMode.CreateGameMode(gameModeType, GetArenaSize(gameModeType, (Park.BuildingQuadrantSystem)buildingQuadrantSystem));
            itemsHandler.OnAnySlotItemReceived += Armory_OnAnySlotItemReceived;
            // TimeTickSystem is static, so this arena stays subscribed for as long as the event
            // exists.
            TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;

            arenaObject = V_Object.CreateObject(V_Main.UpdateType.Main);

            V_ObjectLogic_Custom logicCustom = new V_ObjectLogic_Custom();
            logicCustom.OnUpdate += LogicCustom_OnUpdate;
            arenaObject.AddActiveLogic(logicCustom);
        }

        /// <summary>
        /// Red and any value not listed both take the first colour. Blue has its own colour.
        /// </summary>
        public static Color GetTeamColor(ArenaTeam arenaTeam) {
            switch (arenaTeam) {
                default:
                case ArenaTeam.Red:     return UtilsClass.GetColorFromString("9A2626");
                case ArenaTeam.Blue:    return UtilsClass.GetColorFromString("304767");
            }
        }

        public int GetPlacedItemCount() {
            return arenaPlacedItemsHandler.GetPlacedItemCount();
        }

        public int GetPlacedItemVarietyCount() {
            return arenaPlacedItemsHandler.GetPlacedItemVarietyCount();
        }

        public float GetAverageEnvironmentValueNormalized() {
            return environmentHandler.GetAverageEnvironmentValueNormalized();
        }

        /// <summary>
        /// Replaces the rating object with a new one for the given size and the current game mode.
        /// </summary>
        private void SetArenaSize(float attr_size) {
            arenaRating = new ArenaRating(attr_size, gameMode.type);
        }

        /// <summary>
        /// Both checks are needed: the state becomes Active just before the fight handler is
        /// created. The handler also remains set after a fight ends, so the state check alone stops
        /// it from updating.
        /// </summary>
        private void LogicCustom_OnUpdate(object sender, V_ObjectLogic_Custom.OnUpdateEventArgs e) {
            if (state == State.Active) {
                if (arenaFightHandler != null) {
                    arenaFightHandler.Update(e.deltaTime);
                }
            }
        }

        public void SetEntrancePosition(Vector3 entrancePosition) {
            this.entrancePosition = entrancePosition;
        }

        public void SetExitPosition(Vector3 exitPosition) {
            this.exitPosition = exitPosition;
        }

        private Slot AddSlot(Vector3 position) {
            return itemsHandler.AddSlot(position);
        }

        private Slot GetSlot(int id) {
            return null;
        }

        private void TimeTickSystem_OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {            // Send low hp items away
            // Runs on every 20th tick, for example at ticks 20, 40 and 60, rather than on every
            // tick.
            if (e.time % 20 == 0) {
                itemsHandler.SendLowDurabilityItemsAway(minDurabilityPercent);
            }
        }

        /// <summary>
        /// A newly delivered item can complete the slot requirement, so the set-up check is re-run,
        /// but only while the arena is actually waiting for items.
        /// </summary>
        private void Armory_OnAnySlotItemReceived(object sender, System.EventArgs e) {
            if (state == State.WaitingForItems)
                TryStartSetUp();
        }

        private string DebugText() {
            return "" + state + " " + GetGuestCount() + " - " + GetGuestCountMax();
        }

        public Vector3 GetCenterPosition() {
            return buildingQuadrantSystem.GetCenterPosition();
        }

        /// <summary>
        /// Items can be taken from the armory in every state except SetUp.
        /// </summary>
        public bool CanGrabArmoryItems() {
            return state != State.SetUp;
        }

        private void SetState(State state) {
            this.state = state;
            if (OnStateChanged != null) OnStateChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Workers that are already present move the arena straight on to waiting for items. This
        /// is how a finished clean-up loops back into a new round without waiting for new workers.
        /// </summary>
        private void SetStateWaitingForWorkers() {
            SetState(State.WaitingForWorkers);
            TryWaitForItems();
        }

        private void SetStateWaitingForItems() {
            // The state is assigned directly here rather than through SetState, so OnStateChanged
            // is not raised for this transition.
            state = State.WaitingForItems;
            itemsHandler.SendLowDurabilityItemsAway(minDurabilityPercent);      // instantly send away items in case of a forever wait for items
            TryStartSetUp();
        }

        /// <summary>
        /// The guest list is expected to be empty by now, because the last departing guest triggers
        /// clean-up. Clearing it guarantees the count starts from zero for the new round.
        /// </summary>
        private void SetStateWaitingForGuests() {
            if(guestTupleList.Count>0)
                Debug.LogError("GuestTupleList.Count IS NOT ZERO!");
            
            guestTupleList.Clear();
            SetState(State.WaitingForGuests);
            // Tells listeners, such as the guest queue, that guests can now be sent here.
            if (OnCanReceiveGuests != null) OnCanReceiveGuests(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Hands the current workers and the items handler's set-up tasks to a SetUpHandler. When
        /// that handler finishes, it moves the arena to WaitingForGuests.
        /// </summary>
        private void SetStateSetUp() {
            SetState(State.SetUp);
            // Add every worker
            List<V_ObjectLogic_WorkerArenaAI> workerList = new List<V_ObjectLogic_WorkerArenaAI>();
            foreach (WorkerTuple workerTuple in workerTupleList) {
                workerList.Add(workerTuple.workerArenaAI);
            }

            // Add every Setup Task
            List<SetUpHandler.Task> taskList = new List<SetUpHandler.Task>();
            taskList.AddRange(itemsHandler.GetSetUpTaskList());

            SetUpHandler setUpHandler = new SetUpHandler(() => SetStateWaitingForGuests(), workerList, taskList);
            
            
            // Both delegates are declared as null first so the lambdas can refer to each other,
            // and to themselves, when they unsubscribe.
            System.EventHandler onWorkerAddedFunc = null;
            System.EventHandler onStateChangedFunc = null;
            // Workers added during set-up join the running handler. AddWorker raises OnWorkerAdded
            // with the WorkerTuple as the sender, which is what this cast relies on.
            onWorkerAddedFunc = (object sender, System.EventArgs e) => {
                WorkerTuple workerTuple = sender as WorkerTuple;
                setUpHandler.AddWorker(workerTuple.workerArenaAI);
            };
            // The next state change removes both temporary handlers, so workers added in later
            // phases are not given to a finished SetUpHandler.
            onStateChangedFunc = (object sender, System.EventArgs e) => {
                OnWorkerAdded -= onWorkerAddedFunc;
                OnStateChanged -= onStateChangedFunc;
            };
            OnWorkerAdded += onWorkerAddedFunc;
            OnStateChanged += onStateChangedFunc;
        }

        /// <summary>
        /// Clean-up combines decoration tasks and item tasks. decorationsHandler is only created in
        /// BeginArenaFight, so this phase assumes a fight has already taken place. When it
        /// finishes, the cycle restarts at WaitingForWorkers.
        /// </summary>
        private void SetStateCleanUp() {
            SetState(State.CleanUp);
            
            //Add evey worker
            List<V_ObjectLogic_WorkerArenaAI> workerList = new List<V_ObjectLogic_WorkerArenaAI>();
            foreach (WorkerTuple workerTuple in workerTupleList) {
                workerList.Add(workerTuple.workerArenaAI);
            }

            // Add every Cleanup Task
            List<CleanUpHandler.Task> taskList = new List<CleanUpHandler.Task>();
            taskList.AddRange(decorationsHandler.GetCleanUpTaskList());
            taskList.AddRange(itemsHandler.GetCleanUpTaskList());

            CleanUpHandler cleanupHandler = new CleanUpHandler(() => SetStateWaitingForWorkers(), workerList, taskList);
        }

        private ArenaSpawnPositions GetArenaSpawnPositions() {
            return arenaSpawnPositions;
        }

        public int GetGuestCount() {
            return guestTupleList.Count;
        }

        /// <summary>
        /// Capacity equals the number of spawn positions. There is no separate guest limit.
        /// </summary>
        public int GetGuestCountMax() {
            return arenaSpawnPositions.GetSpawnPositionListCount();
        }

        /// <summary>
        /// Multiplying by 1f forces float division. For example, 6 guests and 8 spawn positions
        /// give 0.75.
        /// </summary>
        public float GetGuestCountRatio() {
            return GetGuestCount() * 1f / GetGuestCountMax();
        }

        /// <summary>
        /// Guests are accepted only while waiting for guests and only until every spawn position is
        /// filled.
        /// </summary>
        public bool CanAddGuest() {
            return state == State.WaitingForGuests && GetGuestCount() < GetGuestCountMax();
        }

        /// <summary>
        /// Charges the guest on arrival, logs the sale together with how long the guest queued,
        /// then attaches the arena AI. The AI is given the exit position and the callback that
        /// removes the guest when they leave.
        /// </summary>
        public void AddGuest(Guest guest) {
            Bank.AddGoldAmount(goldCost);
            int ticks = guest.waitingQueueHandler.GetWaitingQueueTicks();
            dataLog.AddSale(goldCost, ticks);

            V_Object guestObject = guest.GetVObject();
            
            Popup.Create(guestObject, Popup.Icon.Money);
            
            V_ObjectLogic_GuestArenaAI guestArenaAI = new V_ObjectLogic_GuestArenaAI(guestObject, guestObject.GetLogic<V_ItemHolder>(), guestObject.GetLogic<V_ObjectWalkerAnimated>(),guestObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), guest, exitPosition, GuestArenaAI_OnLeft);
            guest.AddAILogic(guestArenaAI, pathfinding);
            
            guestTupleList.Add(new GuestTuple { guest = guest, guestArenaAI = guestArenaAI });

            // Each guest takes the next spawn position in sequence. Arriving at that position
            // calls TestStartArenaFight, so the last guest to get into place starts the fight.
            ArenaSpawnPositions.SpawnPosition nextSpawnPosition = arenaSpawnPositions.GetNextSpawnPosition();
            guestArenaAI.SetSpawnPosition(nextSpawnPosition.position, nextSpawnPosition.moveToPosition, nextSpawnPosition.team, TestStartArenaFight);
        }

        /// <summary>
        /// The arena must be full, and every guest must be waiting at their spawn position.
        /// Otherwise nothing happens, and a later arrival repeats the check.
        /// </summary>
        private void TestStartArenaFight() {
            if (CanStartNextArenaFight()) {
                bool allGuestsArePositioned = true;
                foreach(GuestTuple guestTuple in guestTupleList) {
                    if (!guestTuple.guestArenaAI.IsWaitingAtSpawnPosition()) {
                        allGuestsArePositioned = false;
                        break;
                    }
                }
                if (allGuestsArePositioned) {
                    BeginArenaFight();
                }
            }
        }

        /// <summary>
        /// True once the arena is in WaitingForGuests and the guest count has reached the number of
        /// spawn positions.
        /// </summary>
        private bool CanStartNextArenaFight() {
            return state == State.WaitingForGuests && !CanAddGuest();
        }

        /// <summary>
        /// The state must be set to Active before the handler exists, so the per-frame update can
        /// start as soon as the handler is assigned.
        /// </summary>
        public void BeginArenaFight() {
            SetState(State.Active);
            List<V_ObjectLogic_GuestArenaAI> guestArenaAIList = new List<V_ObjectLogic_GuestArenaAI>();
            foreach(GuestTuple guestTuple in guestTupleList) {
                guestArenaAIList.Add(guestTuple.guestArenaAI);
            }
            // A new decorations handler is created for each fight from the current guests.
            // Clean-up later reads its tasks.
            decorationsHandler = new DecorationsHandler(decorationsQuadrantSystem, guestArenaAIList);
            switch (gameMode.type) {
                case GameMode.Type.BattleRoyale:
                // Any game mode not listed falls through to the Battle Royale handler. Each
                // handler reports completion through EndArenaFight.
                default:    arenaFightHandler = new BattleRoyale_ArenaFightHandler(buildingQuadrantSystem, itemsHandler, guestArenaAIList, () => EndArenaFight(), gameMode as GameMode.BattleRoyale, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler); break;
                case GameMode.Type.TeamDeathmatch:  arenaFightHandler = new TeamDeathmatch_ArenaFightHandler(buildingQuadrantSystem, itemsHandler, guestArenaAIList, () => EndArenaFight(), gameMode as GameMode.TeamDeathmatch, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler); break;
                case GameMode.Type.CaptureTheFlag:  arenaFightHandler = new CaptureTheFlag_ArenaFightHandler(buildingQuadrantSystem, itemsHandler, guestArenaAIList, () => EndArenaFight(), gameMode as GameMode.CaptureTheFlag, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler); break;
                case GameMode.Type.Duel:            arenaFightHandler = new Duel_ArenaFightHandler(buildingQuadrantSystem, itemsHandler, guestArenaAIList, () => EndArenaFight(), gameMode as GameMode.Duel, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler); break;
            }
        }

        /// <summary>
        /// Runs a full fight offline, without real guests or frame updates. It fills every spawn
        /// position with ghost guests and steps the base fight handler in a loop, then logs alive
        /// times, fight length and the real time the simulation took.
        /// </summary>
        public void SimulateArenaFight() {
            Debug.Log("SimulateArenaFight...");
            float tStart = Time.realtimeSinceStartup;
            List<V_ObjectLogic_GuestArenaAI> guestArenaAIList = new List<V_ObjectLogic_GuestArenaAI>();
            List<GhostGuest> ghostGuestList = new List<GhostGuest>();
            
            //Create GhostGuest and GuestArenaAI
            for (int i = 0; i < GetGuestCountMax(); i++) {
                // This advances the same spawn-position sequence that AddGuest uses.
                ArenaSpawnPositions.SpawnPosition nextSpawnPosition = arenaSpawnPositions.GetNextSpawnPosition();
                GhostGuest ghostGuest = new GhostGuest(nextSpawnPosition.position, null);
                ghostGuestList.Add(ghostGuest);

                V_Object guestObject = ghostGuest.GetVObject();
                V_ObjectLogic_GuestArenaAI guestArenaAI = new V_ObjectLogic_GuestArenaAI(guestObject, guestObject.GetLogic<V_ItemHolder>(), guestObject.GetLogic<V_ObjectWalkerAnimated>(), guestObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), null, exitPosition, (logic) => { });
                guestArenaAIList.Add(guestArenaAI);
                ghostGuest.AddAILogic(guestArenaAI, pathfinding);
            }

            ArenaFightHandler arenaFightHandler = new ArenaFightHandler(buildingQuadrantSystem, itemsHandler, guestArenaAIList, () => { }, mapUsageQuadrantSystem, arenaDesireMap, arenaPlacedItemsHandler);

            int whileLoopCount = 0;         // Gets increased by one every update, so 2400 would mean 2min (2min*60s*20)
            while (!arenaFightHandler.IsFightCompleted()) {
                // Update Fight
                float deltaTime = .05f;
                arenaFightHandler.Update(deltaTime);

                // Update GhostGuest
                foreach (GhostGuest ghostGuest in ghostGuestList) {
                    ghostGuest.GetVObject().FakeUpdate(deltaTime);
                }
                whileLoopCount++;
                // The cap of 10000 steps limits a simulation to 500 simulated seconds if the fight
                // never reports completion.
                if (whileLoopCount >= 10000) {
                    break;
                }
            }

            // Destroy every GhostGuest
            foreach (GhostGuest ghostGuest in ghostGuestList) {
                // The ghosts are destroyed before the statistics are computed. The alive timers
                // are then read from the AI objects that are still held in guestArenaAIList.
                ghostGuest.DestroySelf();
            }

            float tAliveTimerAverageCalculation = 0;
            float shortestAliveTimer = float.MaxValue;
            float longestAliveTimer = 0f;
            foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                tAliveTimerAverageCalculation += guestArenaAI.aliveTimer;
                if(guestArenaAI.aliveTimer < shortestAliveTimer) {
                    shortestAliveTimer = guestArenaAI.aliveTimer;
                }
                if (guestArenaAI.aliveTimer > longestAliveTimer) {
                    longestAliveTimer = guestArenaAI.aliveTimer;
                }
            }
            float avgAliveTimer = tAliveTimerAverageCalculation / guestArenaAIList.Count;
            Debug.Log("avgAliveTimer: " + avgAliveTimer +"; shortestAliveTimer: " + shortestAliveTimer +"; longestAliveTimer: " + longestAliveTimer);
            Debug.Log("fightTimer: " + arenaFightHandler.fightTimer);

            Debug.Log("SimulateArenaFight: " + Mathf.RoundToInt((Time.realtimeSinceStartup - tStart) * 1000f) + "ms");
            
        }

        /// <summary>
        /// Scores the finished fight and sends guests toward the exit. Guests leave one by one
        /// through GuestArenaAI_OnLeft, and the last one to leave starts clean-up.
        /// </summary>
        private void EndArenaFight() {
            float tAliveTimerAverageCalculation = 0;
            foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in arenaFightHandler.GetGuestArenaAIList()) {
                tAliveTimerAverageCalculation += guestArenaAI.aliveTimer;
            }

            int tAmount = 0;
            float tDurabilityLoss = 0f;
            // Only items currently located in the arena are counted and worn down. Each item adds
            // its durability percent before the fixed 28-point reduction.
            foreach (Item item in itemsHandler.GetItemList()) {
                if (item.location != Item.Location.Arena)
                    continue;

                tDurabilityLoss += item.GetVItem().GetDurabilityPercent();
                tAmount++;

                item.GetVItem().ReduceDurability(spendDurabilityAmount);
            }


            float avgAliveTimer = tAliveTimerAverageCalculation / arenaFightHandler.GetGuestArenaAIList().Count;

            // This is the average durability percent before this fight's wear. For example, items
            // at 0.8 and 0.6 average 0.7.
            float avgDurability = tDurabilityLoss / tAmount;

            // Map usage is averaged across quadrants, with the number of zero-score quadrants to
            // ignore taken from the rating.
            float mapUsage = arenaFightHandler.GetMapUsageQuadrantSystem().GetAvgQuadrantScore(arenaRating.GetMapUsageIgnoreZeroNodeAmount());
            arenaRating.AddRating(avgAliveTimer, avgDurability, mapUsage);

            arenaPlacedItemsHandler.EndArenaFight();
            
            SetState(State.GuestsLeaving);
        }

        /// <summary>
        /// Finds the departing guest's tuple, detaches and destroys its arena AI, and notifies
        /// listeners. The loop stops at the first match.
        /// </summary>
        private void GuestArenaAI_OnLeft(V_ObjectLogic_GuestArenaAI guestArenaAI) {
            for (int i = 0; i < guestTupleList.Count; i++) {
                GuestTuple guestTuple = guestTupleList[i];
                if(guestTuple.guestArenaAI == guestArenaAI) {
                    guestTupleList.RemoveAt(i);
                    
                    guestTuple.guestArenaAI.DestroySelf();
                    guestTuple.guest.RemoveAILogic(guestTuple.guestArenaAI);
                    
                    if (OnGuestLeft != null) OnGuestLeft(this, new GuestEventArgs { guest = guestTuple.guest });
                    break;
                }
            }

            // When the list is empty, every guest has left, so the arena moves to clean-up.
            if (guestTupleList.Count == 0) {
                SetStateCleanUp();
            }
        }

        /// <summary>
        /// Set-up needs three things: at least one worker, at least as many item slots as the
        /// mode's maximum player count, and every object the mode requires placed in the building.
        /// </summary>
        private void TryStartSetUp() {
            if (workerTupleList.Count > 0 && itemsHandler.GetSlotAmount() >= gameMode.GetPlayerCountMax() && gameMode.HasAllObjectsPlaced(buildingManager)) {
                SetStateSetUp();
            }
        }

        private void TryWaitForItems() {
            if (workerTupleList.Count > 0) {
                SetStateWaitingForItems();
            }
        }

        /// <summary>
        /// The building asks for workers until it has 5.
        /// </summary>
        public bool NeedsWorker() {     // Building need a worker
            return workerTupleList.Count < 5;
        }

        public int GetWorkerAmount() {          // Returns amount of workers
            return workerTupleList.Count;
        }

        public void RemoveWorker(Worker worker) {
        }

        /// <summary>
        /// Only an idle worker can be taken. Removing an entry inside the loop is fine because the
        /// method returns straight away.
        /// </summary>
        public bool TryRemoveAnyWorker(out Worker worker) {
            for (int i = 0; i < workerTupleList.Count; i++) {
                WorkerTuple workerTuple = workerTupleList[i];
                if (workerTuple.workerArenaAI.IsIdle()) {
                    // Worker is idle
                    workerTupleList.Remove(workerTuple);
                    workerTuple.worker.RemoveAILogic(workerTuple.workerArenaAI);        // Remove worker AI
                    worker = workerTuple.worker;
                    return true;
                }
            }
            worker = null;
            return false;
        }

        /// <summary>
        /// Each worker is told it was fired, loses its arena AI, and is handed back to the
        /// transport pool before the list is cleared.
        /// </summary>
        private void RemoveAllWorkers() {
            for (int i = 0; i < workerTupleList.Count; i++) {
                WorkerTuple workerTuple = workerTupleList[i];
                workerTuple.workerArenaAI.GetFiredFromBuilding();
                workerTuple.worker.RemoveAILogic(workerTuple.workerArenaAI);
                TransportManager.AddWorker(workerTuple.worker);
            }
            workerTupleList.Clear();
        }

        public bool CanAddWorker() {     // Check if building can have another worker (is there more space inside building?)
            return true;
        }

        /// <summary>
        /// Attaches a new arena AI to the worker and recalculates idle spots for the whole crew.
        /// The worker walks to the worker entrance and only switches to this arena's pathfinding on
        /// arrival.
        /// </summary>
        public void AddWorker(Worker worker) {   // Add worker to building
            V_Object workerObject = worker.GetVObject();
            V_ObjectLogic_WorkerArenaAI workerArenaAI = new V_ObjectLogic_WorkerArenaAI(workerObject, workerObject.GetLogic<V_ItemHolder>(), workerObject.GetLogic<V_ObjectWalkerAnimated>(), workerObject.GetLogic<V_AnimationSystem.V_UnitAnimation>());
            worker.AddAILogic(workerArenaAI);
            WorkerTuple workerTuple = new WorkerTuple { worker = worker, workerArenaAI = workerArenaAI };
            workerTupleList.Add(workerTuple);
            SetWorkerIdlePositions();

            workerArenaAI.GoToWorkerEntrance(buildingManager.GetWorkerPathfindingEntryPosition(), () => {
                worker.SetActivePathfinding(pathfinding);
                workerArenaAI.GoToIdlePosition();
            });

            // The first worker to arrive moves the arena out of WaitingForWorkers.
            if (state == State.WaitingForWorkers)
                TryWaitForItems();
            // The sender is the tuple, not the arena. The set-up phase handler depends on this.
            if (OnWorkerAdded != null) OnWorkerAdded(workerTuple, System.EventArgs.Empty);
        }

        public bool IsWorkerAvailable(Worker worker) {
            return false;
        }

        private ItemsHandler.ItemSpawnPosition AddItemSpawnPosition(Vector3 position, V_Item.Type itemType) {
            return itemsHandler.AddItemSpawnPosition(position, itemType);
        }

        private void RemoveArenaPlacedItem(ArenaPlacedItem arenaPlacedItem) {
            arenaPlacedItemsHandler.RemoveArenaPlacedItem(arenaPlacedItem);
        }

        /// <summary>
        /// Placed items take grid coordinates and convert them to world positions here. Environment
        /// objects pass grid coordinates straight to their handler.
        /// </summary>
        private ArenaPlacedItem AddArenaPlacedItem(MyUtils.PosXY_Int posXY, ArenaPlacedItem.Type arenaPlacedItemType) {
            Vector3 position = buildingQuadrantSystem.GetWorldPositionFromQuadrant(posXY);
            return arenaPlacedItemsHandler.AddArenaPlacedItem(position, arenaPlacedItemType);
        }

        private void RemoveEnvironmentObject(EnvironmentObject environmentObject) {
            environmentHandler.RemoveEnvironmentObject(environmentObject);
        }

        private EnvironmentObject AddEnvironmentObject(MyUtils.PosXY_Int posXY, EnvironmentObject.Type environmentObjectType) {
            return environmentHandler.AddEnvironmentObject(posXY, environmentObjectType);
        }

        /// <summary>
        /// Asks the building for as many positions as there are workers, then gives the i-th
        /// position to the i-th worker.
        /// </summary>
        private void SetWorkerIdlePositions() {
            List<Vector3> idlePositionList = buildingManager.GetNeighbourPositionsToItemSlots(workerTupleList.Count);

            for (int i = 0; i < workerTupleList.Count; i++) {
                workerTupleList[i].workerArenaAI.SetIdlePosition(idlePositionList[i]);
            }
        }

        /// <summary>
        /// Workers are stored as their save IDs as strings, not as full objects. Load resolves them
        /// again through Worker.LoadIdList.
        /// </summary>
        private SaveObject GetSaveObject() {
            return new SaveObject {
                entrancePosition = entrancePosition,
                exitPosition = exitPosition,
                arenaSpawnPositionsSave = arenaSpawnPositions.Save(),
                itemsHandlerSave = itemsHandler.Save(),
                gameModeSave = gameMode.Save(),
                workersSave = MyUtils.Save_List_Json(workerTupleList, (WorkerTuple workerTuple) => "" + workerTuple.worker.SaveId()),
                arenaPlacedItemsHandlerSave = arenaPlacedItemsHandler.Save(),
                environmentHandlerSave = environmentHandler.Save(),
                assistantSave = BRT_Window_Assistant.GetInstance().Save()
            };
        }

        public string Save() {
            return JsonUtility.ToJson(GetSaveObject());
        }

        /// <summary>
        /// Restores layout, items, game mode, placed items and environment before the workers.
        /// Re-adding workers through AddWorker can trigger state transitions that read this
        /// restored data.
        /// </summary>
        public void Load(string saveJson) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            SetEntrancePosition(saveObject.entrancePosition);
            SetExitPosition(saveObject.exitPosition);
            
            arenaSpawnPositions.Load(saveObject.arenaSpawnPositionsSave);
            itemsHandler.Load(saveObject.itemsHandlerSave);
            gameMode.Load(saveObject.gameModeSave);

            arenaPlacedItemsHandler.Load(saveObject.arenaPlacedItemsHandlerSave);
            environmentHandler.Load(saveObject.environmentHandlerSave);

            // Each restored worker is taken out of the transport pool and bound to this arena
            // before AddWorker attaches its AI.
            Worker.LoadIdList(saveObject.workersSave, (worker) => {
                TransportManager.RemoveWorker(worker);
                worker.SetWorkerHolder(this);
                AddWorker(worker);
            });
            BRT_Window_Assistant.GetInstance().Load(saveObject.assistantSave);
        }

        /// <summary>
        /// Checks a footprint against per-mode limits: the minimum side, a side cap of 100, and
        /// area bounds. For example, Battle Royale at 45×45 gives an area of 2025, which is within
        /// 1800 to 2200, while 22×22 gives 484 and fails the minimum area.
        /// </summary>
        public static bool CanBuild(GameMode.Type arenaGameModeType, MyUtils.PosXY_Int size) {
            int minX = 12;
            int minY = 12;

            int w_maxX = 100;
            int w_maxY = 100;

            int e_maxSize = 9999;

            int s_minSize = 350;

            switch (arenaGameModeType){
                case GameMode.Type.Duel:
                    e_maxSize = DUEL_ARENA_SIZE_MAX_SMALL;
                    if (Research.IsUnlocked(Research.Type.Arena_Duel_Medium))
                        e_maxSize = DUEL_ARENA_SIZE_MAX_MEDIUM;
                    break;
                case GameMode.Type.CaptureTheFlag:
                    minX = 15;
                    minY = 15;

                    s_minSize = 500;
                    e_maxSize = CTF_ARENA_SIZE_MAX_SMALL;
                    // The Large check comes second, so it overrides Medium when both are unlocked.
                    // Without research, CTF at 30×30 (900) exceeds 800.
                    if (Research.IsUnlocked(Research.Type.Arena_CTF_Medium))
                        e_maxSize = 1500;
                    if (Research.IsUnlocked(Research.Type.Arena_CTF_Large))
                        e_maxSize = 2200;
                    break;
                case GameMode.Type.TeamDeathmatch:
                    minX = 18;
                    minY = 18;

                    // Team deathmatch requires an area of at least 1000 tiles.
                    s_minSize = DUEL_ARENA_SIZE_MAX_MEDIUM;
                    e_maxSize = 1500;
                    if (Research.IsUnlocked(Research.Type.Arena_TDM_Medium))
                        e_maxSize = 2200;
                    break;
                case GameMode.Type.BattleRoyale:
                    minX = 22;
                    minY = 22;

                    s_minSize = 1800;
                    e_maxSize = 2200;
                    if (Research.IsUnlocked(Research.Type.Arena_BR_Large))
                        e_maxSize = BR_ARENA_SIZE_MAX_LARGE;
                    break;
            }

            // All four conditions must hold. Width and height are checked separately against both
            // the minimum and the 100 cap.
            return (size.x >= minX && size.y >= minY) && (size.x <= w_maxX && size.y <= w_maxY)  && (size.x*size.y >= s_minSize) && (size.x*size.y) <= e_maxSize;
        }

        /// <summary>
        /// Returns the same per-mode limits as CanBuild, plus a side-length range of 1 to 999 for
        /// the largest side, so that GetCanBuildError can report which limit failed.
        /// </summary>
        private static void GetValidBuildingValues(GameMode.Type arenaGameModeType, out int minX, out int minY, out int maxX, out int maxY, out int minArea, out int maxArea, out int minLargestSide, out int maxLargestSide) {
            minX = 12;
            minY = 12;

            maxX = 100;
            maxY = 100;

            maxArea = 9999;

            minArea = 350;

            minLargestSide = 1;
            maxLargestSide = 999;

            switch (arenaGameModeType) {
                case GameMode.Type.Duel:
                    maxArea = DUEL_ARENA_SIZE_MAX_SMALL;
                    if (Research.IsUnlocked(Research.Type.Arena_Duel_Medium))
                        maxArea = DUEL_ARENA_SIZE_MAX_MEDIUM;
                    break;
                case GameMode.Type.CaptureTheFlag:
                    minX = 15;
                    minY = 15;

                    minArea = 500;
                    maxArea = CTF_ARENA_SIZE_MAX_SMALL;
                    if (Research.IsUnlocked(Research.Type.Arena_CTF_Medium))
                        maxArea = 1500;
                    if (Research.IsUnlocked(Research.Type.Arena_CTF_Large))
                        maxArea = 2200;
                    break;
                case GameMode.Type.TeamDeathmatch:
                    minX = 18;
                    minY = 18;

                    minArea = DUEL_ARENA_SIZE_MAX_MEDIUM;
                    maxArea = 1500;
                    if (Research.IsUnlocked(Research.Type.Arena_TDM_Medium))
                        maxArea = 2200;
                    break;
                case GameMode.Type.BattleRoyale:
                    minX = 22;
                    minY = 22;

                    minArea = 1800;
                    maxArea = 2200;
                    if (Research.IsUnlocked(Research.Type.Arena_BR_Large))
                        maxArea = BR_ARENA_SIZE_MAX_LARGE;
                    break;
            }
        }

        /// <summary>
        /// Reports each failed limit separately, using the values from GetValidBuildingValues and
        /// the shared check in BaseBuildingComplete.
        /// </summary>
        public static void GetCanBuildError(GameMode.Type arenaGameModeType, MyUtils.PosXY_Int size, out bool widthTooSmallError, out bool widthTooLargeError, out bool heightTooSmallError, out bool heightTooLargeError, out bool areaTooSmallError, out bool areaTooLargeError) {
            int minX, minY, maxX, maxY, minArea, maxArea, minLargestSide, maxLargestSide;
            GetValidBuildingValues(arenaGameModeType, out minX, out minY, out maxX, out maxY, out minArea, out maxArea, out minLargestSide, out maxLargestSide);

            BaseBuildingComplete.GetCanBuildError(minX, minY, maxX, maxY, minArea, maxArea, minLargestSide, maxLargestSide, size, out widthTooSmallError, out widthTooLargeError, out heightTooSmallError, out heightTooLargeError, out areaTooSmallError, out areaTooLargeError);
        }
    }
}
