/*
 * Base for a placed park building. It keeps a three-step open state for guests and relays guest,
 * queue, worker and weapon-type events both as per-building events and as park-wide static events.
 * It also edits the building's own grid of walls, entrance, exit and item slots, and can grow or
 * shrink that grid. Derived classes build their managers and hand them to Setup, which names the
 * building and wires queue and load events; most instance members read fields only Setup assigns.
 * Closing sets the state to Closing and kicks the waiting queue, then becomes Closed once
 * GetGuestCountInside reaches zero, rechecked each time a guest leaves. Static helpers pick open
 * buildings for guest needs, validate proposed sizes, and create backgrounds and grid pathfinding.
 */
using System;
using System.Collections.Generic;
using CodeMonkey;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;
using static BattleRoyaleTycoon.Park.BuildingsHandler;
using UnityEngine;
using static MyUtils;
using GridPathfindingSystem;
using V_Animation;
using Park.TriggersSystem.States;

namespace BattleRoyaleTycoon
{
    /// <summary>
    /// The constructor is empty, so a derived class must call Setup before using members that touch
    /// baseBuildingManager, queueBuildingManager, workerHolder or pathfinding. Those fields stay
    /// null until then.
    /// </summary>
    public abstract class BaseBuildingComplete
    {

        // Static events & SubUnsub
        public static event EventHandler OnAnyWorkerAdded;
        /// <summary>
        /// Each SubUnsub wrapper holds an add lambda and a remove lambda for its static event, so
        /// code can subscribe through an object instead of the event itself. The wrappers stay null
        /// until Init runs.
        /// </summary>
        public static EventHandlerClass.SubUnsubHandler OnAnyWorkerAdded_SubUnsub;
        public static event EventHandler OnAnyIsOpenForGuestsChanged;
        public static EventHandlerClass.SubUnsubHandler OnAnyIsOpenForGuestsChanged_SubUnsub;
        public static event EventHandler OnAnyWeaponItemTypeChanged;
        public static EventHandlerClass.SubUnsubHandler OnAnyWeaponItemTypeChanged_SubUnsub;

        /// <summary>
        /// This event is raised with the GuestEventArgs of the guest who left. Because the event is
        /// declared as a plain EventHandler, subscribers must cast the args to reach the guest.
        /// </summary>
        public static event EventHandler OnAnyGuestLeftBuilding;
        public static EventHandlerClass.SubUnsubHandler OnAnyGuestLeftBuilding_SubUnsub;

        // Static initializers
        private static void InitSubUnsub_Static()
        {
            // Each lambda captures the static event by name. Subscribing through the wrapper
            // therefore affects the same invocation list as subscribing to the event directly.
            OnAnyWorkerAdded_SubUnsub = new EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => OnAnyWorkerAdded += h,
                (EventHandler h) => OnAnyWorkerAdded -= h
            );
            OnAnyIsOpenForGuestsChanged_SubUnsub = new EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => OnAnyIsOpenForGuestsChanged += h,
                (EventHandler h) => OnAnyIsOpenForGuestsChanged -= h
            );
            OnAnyWeaponItemTypeChanged_SubUnsub = new EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => OnAnyWeaponItemTypeChanged += h,
                (EventHandler h) => OnAnyWeaponItemTypeChanged -= h
            );
            OnAnyGuestLeftBuilding_SubUnsub = new EventHandlerClass.SubUnsubHandler(
                (EventHandler h) => OnAnyGuestLeftBuilding += h,
                (EventHandler h) => OnAnyGuestLeftBuilding -= h
            );
        }

        // Static cleanups
        public static void CleanUp()
        {
            // Clearing the wrappers alone would not remove existing subscribers. The event fields
            // are also set to null, which drops every handler, including ones added directly. This
            // is allowed because the events are declared in this class.
            OnAnyWorkerAdded_SubUnsub = null;
            OnAnyIsOpenForGuestsChanged_SubUnsub = null;
            OnAnyWeaponItemTypeChanged_SubUnsub = null;
            OnAnyGuestLeftBuilding_SubUnsub = null;

            OnAnyWorkerAdded = null;
            OnAnyIsOpenForGuestsChanged = null;
            OnAnyWeaponItemTypeChanged = null;
            OnAnyGuestLeftBuilding = null;
        }

        // Static inits
        public static void Init()
        {
            // CleanUp runs first so handlers from an earlier session cannot survive. The wrappers
            // are then recreated, because CleanUp left them null.
            CleanUp();
            InitSubUnsub_Static();
        }

        // Static funcs 
        public static List<BaseBuildingComplete> GetExcitementBuildingGuestValidList()
        {
            // Get all local buildings
            List<BaseBuildingComplete> buildingCompleteValidList = new List<BaseBuildingComplete>();
            // Loops over every BuildingType value, even types with no placed buildings; their
            // lists simply add nothing. The result is empty when no type can solve excitement or
            // none of its buildings qualify.
            foreach (BuildingsHandler.BuildingType buildingType in Enum.GetValues(typeof(BuildingsHandler.BuildingType)))
            {
                if (!Park.buildingsHandler.CanBuildingSolveExcitement(buildingType))
                {
                    continue;
                }

                foreach (BaseBuildingComplete buildingComplete in Park.buildingsHandler.GetBuildingCompleteList(buildingType))
                {
                    // The && short-circuits, so CanGuestEnterQueue is only evaluated for buildings
                    // whose state is Open. Closing and Closed buildings are skipped without
                    // touching their queue manager.
                    if (buildingComplete.IsOpenForGuests() && buildingComplete.CanGuestEnterQueue())
                    {
                        // Open for guests and can get in queue
                        buildingCompleteValidList.Add(buildingComplete);
                    }
                }
            }
            return buildingCompleteValidList;
        }

        /// <summary>
        /// Same filtering as the excitement list, but a type qualifies only when
        /// CanBuildingSolveNeed accepts it for the given need type.
        /// </summary>
        public static List<BaseBuildingComplete> GetNeedBuildingGuestValidList(Guest.Need.Type needType)
        {
            // Get all local buildings
            List<BaseBuildingComplete> buildingCompleteValidList = new List<BaseBuildingComplete>();
            foreach (BuildingsHandler.BuildingType buildingType in Enum.GetValues(typeof(BuildingsHandler.BuildingType)))
            {
                if (!Park.buildingsHandler.CanBuildingSolveNeed(needType, buildingType))
                {
                    continue;
                }

                foreach (BaseBuildingComplete buildingComplete in Park.buildingsHandler.GetBuildingCompleteList(buildingType))
                {
                    if (buildingComplete.IsOpenForGuests() && buildingComplete.CanGuestEnterQueue())
                    {
                        // Open for guests and can get in queue
                        buildingCompleteValidList.Add(buildingComplete);
                    }
                }
            }
            return buildingCompleteValidList;
        }

        /// <summary>
        /// A side is valid when it lies within its own min and max. If it is also the longer side
        /// (or the sides tie), it must also lie within the largest-side limits. Example: minX 2,
        /// maxX 10, minLargestSide 3, maxLargestSide 8, size 9x4. Width 9 passes 2..10, but 9 &gt;=
        /// 4 and 9 &gt; 8, so widthError is true. Height 4 is below 9, so only 2..maxY applies to
        /// it.
        /// </summary>
        public static void GetCanBuildError(int minX, int minY, int maxX, int maxY, int minArea, int maxArea, int minLargestSide, int maxLargestSide, MyUtils.PosXY_Int size, out bool widthError, out bool heightError, out bool areaError)
        {
            bool widthValid = size.x >= minX && size.x <= maxX && (size.x < size.y || size.x >= size.y && size.x >= minLargestSide) && (size.x < size.y || size.x >= size.y && size.x <= maxLargestSide);
            widthError = !widthValid;

            // Mirror of the width rule. When x equals y, both sides are the "largest" and both are
            // checked against the largest-side limits.
            bool heightValid = size.y >= minY && size.y <= maxY && (size.y < size.x || size.y >= size.x && size.y >= minLargestSide) && (size.y < size.x || size.y >= size.x && size.y <= maxLargestSide);
            heightError = !heightValid;

            // Area is the product of the two sides. For 9x4 that is 36, so with minArea 20 and
            // maxArea 40 no area error is reported.
            bool areaValid = size.x * size.y >= minArea && size.x * size.y <= maxArea;
            areaError = !areaValid;
        }

        /// <summary>
        /// Same rules as the overload above, with each side split into a too-small flag and a
        /// too-large flag. A caller can then say which direction is wrong.
        /// </summary>
        public static void GetCanBuildError(int minX, int minY, int maxX, int maxY, int minArea, int maxArea, int minLargestSide, int maxLargestSide, MyUtils.PosXY_Int size, out bool widthTooSmallError, out bool widthTooLargeError, out bool heightTooSmallError, out bool heightTooLargeError, out bool areaTooSmallError, out bool areaTooLargeError)
        {
            // Example: minX 2, minLargestSide 4, size 3x2. Width 3 meets minX, but it is the
            // larger side and 3 < 4, so widthTooSmallError is true.
            widthTooSmallError = !(size.x >= minX && (size.x < size.y || size.x >= size.y && size.x >= minLargestSide));
            widthTooLargeError = !(size.x <= maxX && (size.x < size.y || size.x >= size.y && size.x <= maxLargestSide));

            heightTooSmallError = !(size.y >= minY && (size.y < size.x || size.y >= size.x && size.y >= minLargestSide));
            heightTooLargeError = !(size.y <= maxY && (size.y < size.x || size.y >= size.x && size.y <= maxLargestSide));

            areaTooSmallError = !(size.x * size.y >= minArea);
            areaTooLargeError = !(size.x * size.y <= maxArea);
        }

        /// <summary>
        /// Uses Mathf.Max instead of the per-side largest-side clauses. Checked case by case, it
        /// accepts exactly the sizes for which the first GetCanBuildError overload reports no
        /// error.
        /// </summary>
        public static bool CanBuild(int minX, int minY, int maxX, int maxY, int minArea, int maxArea, int minLargestSide, int maxLargestSide, MyUtils.PosXY_Int size)
        {
            return size.x >= minX && size.y >= minY && size.x <= maxX && size.y <= maxY && size.x * size.y >= minArea && size.x * size.y <= maxArea && Mathf.Max(size.x, size.y) >= minLargestSide && Mathf.Max(size.x, size.y) <= maxLargestSide;
        }

        /// <summary>
        /// Any value not matched by a case falls back to the same color as Open.
        /// </summary>
        public static Color GetOpenStateColor(OpenState openState)
        {
            switch (openState)
            {
                case OpenState.Open: return UtilsClass.GetColorFromString("228724");
                case OpenState.Closing: return UtilsClass.GetColorFromString("FFA100");
                case OpenState.Closed: return UtilsClass.GetColorFromString("6D2829");
            }
            return UtilsClass.GetColorFromString("228724");
        }

        /// <summary>
        /// Unmatched values fall back to the localized Open text, matching GetOpenStateColor.
        /// </summary>
        public static string GetOpenStateString(OpenState openState)
        {
            switch (openState)
            {
                case OpenState.Open: return BRT_Localization.GetString(BRT_Localization.Key.Open);
                case OpenState.Closing: return BRT_Localization.GetString(BRT_Localization.Key.Closing);
                case OpenState.Closed: return BRT_Localization.GetString(BRT_Localization.Key.Closed);
            }
            return BRT_Localization.GetString(BRT_Localization.Key.Open);
        }

        // Instance vars
        protected OpenState isOpenForGuests;

        // Instance events & SubUnsub
        public event EventHandler<GuestEventArgs> OnGuestAddedToWaitingQueue;
        public event EventHandler<GuestEventArgs> OnGuestKickedOutOfQueue;
        public event EventHandler<GuestEventArgs> OnGuestEnteredWaitingQueue;
        public event EventHandler<GuestEventArgs> OnGuestEnteredBuilding;
        public event EventHandler<GuestEventArgs> OnGuestLeftBuilding;
        public event EventHandler OnIsOpenForGuestsChanged;
        public event EventHandler OnTriedAndFailedToSetOpenForGuests;
        public event EventHandler OnWorkerAdded;

        public event EventHandler OnWeaponItemTypeChanged;

        /// <summary>
        /// Returns all three states. IsOpenForGuests below is true only for Open, so a Closing
        /// building counts as not open for new guests.
        /// </summary>
        public OpenState GetOpenState()
        {
            return isOpenForGuests;
        }

        // Instance getters
        public bool IsOpenForGuests()
        {
            return isOpenForGuests == OpenState.Open;
        }

        // Instance setters

        public void SetOpenForGuests()
        {
            // Does not check building requirements; TrySetOpenForGuests does. Both events fire
            // even if the state was already Open.
            this.isOpenForGuests = OpenState.Open;
            OnIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);
            OnAnyIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetClosedForGuests()
        {
            // The state becomes Closing and listeners are notified before the queue is emptied.
            // Only after the kick does TestClosingClosed decide whether Closed can follow at once.
            this.isOpenForGuests = OpenState.Closing;
            OnIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);
            OnAnyIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);

            // Kick guests out of queue
            if (GetWaitingQueue() != null)
            {
                // GetWaitingQueue returns null when there is no queue manager or no queue set, so
                // buildings without a queue skip the kick.
                GetWaitingQueue().KickAllGuests();
            }

            TestClosingClosed(); // will set isOpen closed if no guests inside.
        }

        private void TestClosingClosed()
        {
            // Acts only in the Closing state, so it never closes an Open building. The base
            // GetGuestCountInside returns 0, so without an override the building goes to Closed in
            // the same call. Listeners then receive two change events, for Closing and then for
            // Closed.
            if (GetOpenState() == OpenState.Closing && GetGuestCountInside() <= 0)
            {
                this.isOpenForGuests = OpenState.Closed;
                OnIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);
                OnAnyIsOpenForGuestsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On failure, state and events are left untouched apart from
        /// OnTriedAndFailedToSetOpenForGuests. The base requirements check always passes.
        /// </summary>
        public void TrySetOpenForGuests()
        {
            if (AreBuildingRequirementsFulfilled())
            {
                SetOpenForGuests();
            }
            else
            {
                OnTriedAndFailedToSetOpenForGuests?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// No conditions apply to closing; this simply forwards to SetClosedForGuests.
        /// </summary>
        public void TrySetClosedForGuests()
        {
            SetClosedForGuests();
        }

        /// <summary>
        /// Reports whether a queue manager exists, not whether a queue is currently set.
        /// GetWaitingQueue can still return null when this is true.
        /// </summary>
        public bool HasWaitingQueue()
        {
            return !(queueBuildingManager == null);
        }

        public WaitingQueue GetWaitingQueue()
        {
            if (queueBuildingManager == null)
            {
                return null;
            }
            return queueBuildingManager.GetWaitingQueue();
        }

        public void SetWaitingQueue(WaitingQueue waitingQueue)
        {
            if (queueBuildingManager == null)
            {
                Debug.LogError("This building has no QueueBuildingManager!");
            }
            queueBuildingManager.SetWaitingQueue(waitingQueue);
        }

        /// <summary>
        /// Dereferences queueBuildingManager directly, so it may only be called on buildings with a
        /// queue manager. AddGuestToQueue below has the same requirement.
        /// </summary>
        public bool CanGuestEnterQueue()
        {
            return queueBuildingManager.CanGuestEnterQueue();
        }

        public void AddGuestToQueue(Guest guest)
        {
            queueBuildingManager.AddGuestToQueue(guest);
        }

        public BaseBuildingManager GetBaseBuildingManager()
        {
            return baseBuildingManager;
        }

        public virtual int GetWorkerCount()
        {
            return 0;
        }

        public virtual int GetGuestCountInside()
        {
            return 0;
        }

        /// <summary>
        /// Buildings without a queue report 0 here and in the two getters below. They therefore
        /// look the same as a queue with no waiting guests.
        /// </summary>
        public float GetWaitingQueueTotalWaitTime()
        {
            if (GetWaitingQueue() != null)
            {
                return GetWaitingQueue().GetCurrentTotalWaitTime();
            }
            else
            {
                return 0.0f;
            }
        }

        public float GetWaitingQueueAverageWaitTime()
        {
            if (GetWaitingQueue() != null)
            {
                return GetWaitingQueue().GetAverageWaitTime();
            }
            else
            {
                return 0.0f;
            }
        }

        public int GetGuestCountInWaitingQueue()
        {
            if (GetWaitingQueue() != null)
            {
                return GetWaitingQueue().GetWaitingQueueGuestAmount();
            }
            else
            {
                return 0;
            }
        }

        public virtual GoldCost GetGoldCost()
        {
            return GoldCost.zero;
        }

        /// <summary>
        /// The price comes from how many SimpleItemSlotBuildingObject entries the building already
        /// has. Each further purchase is priced from the current count.
        /// </summary>
        public virtual GoldCost GetBuyItemSlotCost()
        {
            return SimpleItemSlotBuildingObject.GetBuyCost(baseBuildingManager.GetAmountOfType(typeof(SimpleItemSlotBuildingObject)));
        }

        public DataLog GetDataLog()
        {
            return dataLog;
        }

        public void ShowValidBuildingAreas()
        {
            baseVisualHandler.ShowValidBuildingAreas();
        }

        public void HideValidBuildingAreas()
        {
            baseVisualHandler.HideValidBuildingAreas();
        }

        // Constructor
        protected BuildingsHandler.BuildingType buildingType;
        /// <summary>
        /// These dependencies are assigned only in Setup. queueBuildingManager may be null for
        /// buildings without a queue, and many members below test for that.
        /// </summary>
        protected V_IPathfinding pathfinding;
        protected BaseBuildingManager baseBuildingManager;
        protected BaseVisualHandler baseVisualHandler;
        protected QueueBuildingManager queueBuildingManager;
        private IHasEntranceAndExitPositions hasEntranceAndExitPositions;
        private IWorkerHolder workerHolder; // Handles subscribing to and unsubscribing from workerCount events

        /// <summary>
        /// May be null; Setup only subscribes to its change event when it is set.
        /// </summary>
        public BuildingWeaponType buildingWeaponType;

        protected IBuildingLogic buildingLogic;

        public DataLog dataLog;

        /// <summary>
        /// Filled once in Setup from the localized building-type text. Nothing shown here updates
        /// it later.
        /// </summary>
        public string name;

        /// <summary>
        /// Closed is the first member, so isOpenForGuests starts as Closed until SetOpenForGuests
        /// runs. Closing is the in-between state: new guests are refused, and Closed follows once
        /// nobody is inside.
        /// </summary>
        public enum OpenState
        {
            Closed, Open, Closing
        }

        protected BaseBuildingComplete()
        { }

        /// <summary>
        /// Supplies the container searched when an item slot is removed in RemoveBuilding and
        /// TryRemoveSlot.
        /// </summary>
        protected abstract SimpleItemSlotContainer GetSimpleItemSlotContainer();

        /// <summary>
        /// Stores every dependency, sets the building name, then wires events. Queue and load
        /// handlers are attached here, so events raised by the managers before Setup runs are not
        /// relayed.
        /// </summary>
        protected void Setup(
            BuildingsHandler.BuildingType buildingType, 
            V_IPathfinding pathfinding, 
            BaseBuildingManager baseBuildingManager, 
            BaseVisualHandler baseVisualHandler,
            QueueBuildingManager queueBuildingManager, 
            IHasEntranceAndExitPositions hasEntranceAndExitPositions, 
            IWorkerHolder workerHolder, 
            BuildingWeaponType buildingWeaponType, 
            DataLog dataLog, 
            IBuildingLogic buildingLogic
        )
        {
            this.buildingType = buildingType;
            this.pathfinding = pathfinding;
            this.baseBuildingManager = baseBuildingManager;
            this.baseVisualHandler = baseVisualHandler;
            this.queueBuildingManager = queueBuildingManager;
            this.hasEntranceAndExitPositions = hasEntranceAndExitPositions;
            this.workerHolder = workerHolder;
            this.buildingWeaponType = buildingWeaponType;
            this.dataLog = dataLog;
            this.buildingLogic = buildingLogic;

            // Only buildings with a weapon type relay OnWeaponItemTypeChanged.
            if(buildingWeaponType != null)
            {
                buildingWeaponType.OnWeaponItemTypeChanged += BuildingWeaponType_OnWeaponItemTypeChanged;
            }

            int nbCurr = Park.buildingsHandler.GetBuildingCompleteList(buildingType).Count;
            // Starts from the food kiosk text, so any BuildingType without a case in the switch
            // keeps that name.
            string name = BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk);


            switch (buildingType)
            {
                // Casts this with as. For the Arena type the instance must be an
                // Arena.BuildingComplete, otherwise the cast yields null and the
                // GetArenaGameModeType call throws. Example: the localized arena text, a space,
                // then the short game-mode text.
                case BuildingsHandler.BuildingType.Arena: name = BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + (Arena.GameMode.GetNameShortText((this as Arena.BuildingComplete).GetArenaGameModeType())); break;
                case BuildingsHandler.BuildingType.Bathroom: name = BRT_Localization.GetString(BRT_Localization.Key.Bathroom); break;
                case BuildingsHandler.BuildingType.Laboratory: name = BRT_Localization.GetString(BRT_Localization.Key.Laboratory); break;
                case BuildingsHandler.BuildingType.Warehouse: name = BRT_Localization.GetString(BRT_Localization.Key.Warehouse); break;
                case BuildingsHandler.BuildingType.Workshop: name = BRT_Localization.GetString(BRT_Localization.Key.Workshop); break;
                case BuildingsHandler.BuildingType.DrinkKiosk: name = BRT_Localization.GetString(BRT_Localization.Key.DrinkKiosk); break;
                case BuildingsHandler.BuildingType.FoodKiosk: name = BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk); break;
                case BuildingsHandler.BuildingType.DuelShowdown: name = BRT_Localization.GetString(BRT_Localization.Key.DuelShowdown); break;
                case BuildingsHandler.BuildingType.ShootingRange: name = BRT_Localization.GetString(BRT_Localization.Key.ShootingRange); break;
                case BuildingsHandler.BuildingType.TargetPractice: name = BRT_Localization.GetString(BRT_Localization.Key.TargetPractice); break;
                case BuildingsHandler.BuildingType.AgilityTarget: name = BRT_Localization.GetString(BRT_Localization.Key.AgilityTarget); break;

            }


            // Define properties that could only be defined here
            this.name = name;

            // Guest enter and leave relaying only exists for buildings that have a queue manager.
            if(queueBuildingManager != null)
            {
                // Add events
                queueBuildingManager.OnAddedGuestToBuilding += QueueBuildingManager_OnAddedGuestToBuilding;
                queueBuildingManager.OnLeftGuestFromBuilding += QueueBuildingManager_OnLeftGuestFromBuilding; ;

                // Add Listeners to waiting queue events
                if (GetWaitingQueue() != null)
                {
                    // When a queue already exists, its events are hooked immediately.
                    SubscribeToWaitingQueueEvents();
                }
                else
                {
                    // Set in case the waiting gets set. If not, then rien
                    queueBuildingManager.OnSetWaitingQueue += (object sender, System.EventArgs e) =>
                    {
                        // When no queue exists yet, hooking waits until the manager reports one
                        // was set. The handler then reads the newly set queue through
                        // GetWaitingQueue.
                        SubscribeToWaitingQueueEvents();
                    };
                }
            }
            

            // Add+OnLoad Listeners to general events.
            baseBuildingManager.OnLoad += BaseBuildingManager_OnLoad;


            // The base manager's load handler, added just above, applies to every building. This
            // one only applies to buildings with a queue manager.
            if (queueBuildingManager != null)
            {
                queueBuildingManager.OnLoad += QueueBuildingManager_OnLoad;
            }
        }

        /// <summary>
        /// Re-raises the weapon type's change with this building as sender, on the instance event
        /// first and then the static one.
        /// </summary>
        private void BuildingWeaponType_OnWeaponItemTypeChanged(object sender, EventArgs e)
        {
            OnWeaponItemTypeChanged?.Invoke(this, EventArgs.Empty);
            OnAnyWeaponItemTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// On load, a building that has an entrance registers its queue with the park-wide waiting
        /// queue manager. The park-level quadrant of the entrance and the entrance direction are
        /// passed along; TryRemoveEntranceBuilding later unregisters it.
        /// </summary>
        private void QueueBuildingManager_OnLoad(object sender, EventArgs e)
        {
            EntranceBuildingObject entranceBuildingObject = baseBuildingManager.GetEntranceBuildingObject();
            if (entranceBuildingObject != null)
            {
                // It has an entrance
                PosXY_Int entrancePositionQuad = Park.buildingManager.GetBaseBuildingQuadrantSystem().GetQuadrantPositionFromWorld(entranceBuildingObject.GetPosition());
                Park.waitingQueueManager.AddWaitingQueue(GetWaitingQueue(), entrancePositionQuad, entranceBuildingObject.GetDir());
            }
        }

        /// <summary>
        /// Copies the loaded entrance and exit positions into the entity holder. Each is copied
        /// only when that object exists.
        /// </summary>
        private void BaseBuildingManager_OnLoad(object sender, EventArgs e)
        {
            // Sets the positions in the entityContainer
            EntranceBuildingObject entranceBuildingObject = baseBuildingManager.GetEntranceBuildingObject();
            if (entranceBuildingObject != null)
            {
                // It has an entrance
                hasEntranceAndExitPositions.SetEntrancePosition(entranceBuildingObject.GetEntrancePosition());
            }

            ExitBuildingObject exitBuildingObject = baseBuildingManager.GetExitBuildingObject();
            if (exitBuildingObject != null)
            {
                // It has an exit
                hasEntranceAndExitPositions.SetExitPosition(exitBuildingObject.GetExitPosition());
            }
        }

        /// <summary>
        /// The guest is told first, then instance and static listeners, and the closing check runs
        /// last. A Closing building can therefore switch to Closed when the last guest inside has
        /// left.
        /// </summary>
        private void QueueBuildingManager_OnLeftGuestFromBuilding(object sender, GuestEventArgs e)
        {
            e.guest.GuestLeftBuilding(this);
            OnGuestLeftBuilding?.Invoke(this, e);
            OnAnyGuestLeftBuilding?.Invoke(this, e);

            TestClosingClosed(); // Will check if all guests left.
        }

        /// <summary>
        /// Unlike leaving, entering has no static counterpart and no closing check.
        /// </summary>
        private void QueueBuildingManager_OnAddedGuestToBuilding(object sender, GuestEventArgs e)
        {
            e.guest.GuestEnteredBuilding(this);
            OnGuestEnteredBuilding?.Invoke(this, e);
        }

        /// <summary>
        /// Requires a non-null waiting queue; both call sites in Setup only reach it once a queue
        /// exists.
        /// </summary>
        private void SubscribeToWaitingQueueEvents()
        {
            WaitingQueue waitingQueue = GetWaitingQueue();
            // Add listeners on events from the waiting queue
            waitingQueue.OnAddedGuest += WaitingQueue_OnAddedGuest;
            waitingQueue.OnGuestEnteredQueue += WaitingQueue_OnGuestEnteredQueue;
            waitingQueue.OnKickedOutGuest += WaitingQueue_OnKickedOutGuest;
        }

        /// <summary>
        /// Each queue handler informs the guest about this building first, then raises the matching
        /// instance event with this building as sender.
        /// </summary>
        private void WaitingQueue_OnKickedOutGuest(object sender, GuestEventArgs e)
        {
            e.guest.GuestKickedOutOfBuildingCompleteQueue(this);
            OnGuestKickedOutOfQueue?.Invoke(this, e);
        }

        private void WaitingQueue_OnAddedGuest(object sender, GuestEventArgs e)
        {
            e.guest.GuestAddedToBuildingCompleteQueue(this);
            OnGuestAddedToWaitingQueue?.Invoke(this, e);
        }

        private void WaitingQueue_OnGuestEnteredQueue(object sender, GuestEventArgs e)
        {
            e.guest.GuestEnteredBuildingCompleteQueue(this);
            OnGuestEnteredWaitingQueue?.Invoke(this, e);
        }

        // Instance debug funcs
        public void DebugDrawAllQuadrants()
        {
            // These debug helpers draw the building's own quadrant system, not the park-level
            // grid.
            baseBuildingManager.GetBaseBuildingQuadrantSystem().DebugDrawAllQuadrants();
        }

        public void DebugDrawNotEmptyQuadrants()
        {
            baseBuildingManager.GetBaseBuildingQuadrantSystem().DebugDrawNotEmptyQuadrants();
        }

        public void DebugDrawOnMouseOver()
        {
            baseBuildingManager.GetBaseBuildingQuadrantSystem().DebugDrawOnMouseOver();
        }

        /// <summary>
        /// Places a debug button offset from the building's lower-left corner. Clicking it opens an
        /// inspector at the upper-right corner that reads InspectorDebugString, so overrides supply
        /// the text.
        /// </summary>
        protected void CreateInspectorBtn()
        {
            // Create the inspector btn
            CMDebug.Button(null, baseBuildingManager.GetBaseBuildingQuadrantSystem().GetLowerLeftPosition() + new Vector3(-5f, 45), "*", () => Inspectors.CreateInspector(InspectorDebugString, baseBuildingManager.GetBaseBuildingQuadrantSystem().GetUpperRightPosition()), 30, 5f, 5f);
        }

        /// <summary>
        /// Derived classes override this to show their own state in the debug inspector.
        /// </summary>
        protected virtual string InspectorDebugString()
        {
            return "<b>BaseBuildingComplete.InspectorDebugString()</b>";
        }

        // Instance getters

        public PosXY_Int GetLowerLeftQuadrantPosition()
        {
            // Converts the building's world corners into park-level quadrant positions via
            // Park.buildingManager. The resize methods use these to claim or release park cells.
            return Park.buildingManager.GetBuildingQuadrantPosition(
                GetBaseBuildingManager().GetLowerLeftPosition()
            );
        }

        public PosXY_Int GetUpperRightQuadrantPosition()
        {
            return Park.buildingManager.GetBuildingQuadrantPosition(
                GetBaseBuildingManager().GetUpperRightPosition()
            );
        }

        public BuildingsHandler.BuildingType GetBuildingType()
        {
            return buildingType;
        }

        public V_IPathfinding GetPathfinding()
        {
            return pathfinding;
        }

        /// <summary>
        /// Worker rules are delegated entirely to workerHolder.
        /// </summary>
        public bool NeedsWorker()
        {
            return workerHolder.NeedsWorker();
        }

        public bool CanAddWorker()
        {
            return workerHolder.CanAddWorker();
        }

        /// <summary>
        /// The worker is pointed at the holder before being added. Both the instance event and the
        /// static event fire afterwards.
        /// </summary>
        public void AddWorker(Worker worker)
        {
            worker.SetWorkerHolder(workerHolder);
            this.workerHolder.AddWorker(worker);
            OnWorkerAdded?.Invoke(this, EventArgs.Empty);
            OnAnyWorkerAdded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A removed worker is handed to TransportManager; the worker is not discarded.
        /// </summary>
        public bool TryRemoveWorker()
        {
            if (this.workerHolder.TryRemoveAnyWorker(out Worker worker))
            {
                TransportManager.AddWorker(worker);
                return true; //success to remove a worker
            }
            else
            {
                return false; //failed to remove a worker
            }
        }

        public virtual bool IsArena()
        {
            return false;
        }

        /// <summary>
        /// The base class has no requirements; overrides make TrySetOpenForGuests able to fail.
        /// </summary>
        public virtual bool AreBuildingRequirementsFulfilled()
        {
            return true;
        }

        public virtual string GetMissingRequirementsString()
        {
            return "-";
        }

        /// <summary>
        /// Also shows a warning as a side effect when the building is Open or Closing. Callers
        /// should not use it as a silent query.
        /// </summary>
        public virtual bool CanDemolish()
        {
            if(GetOpenState() == OpenState.Closed)
            {
                return true;
            }
            else
            {
                Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.BuildingMustBeClosed));
            }
            return false;
        }

        /// <summary>
        /// The base version only logs; derived classes supply the real demolition.
        /// </summary>
        public virtual void Demolish()
        {
            Debug.Log("########## Base.Demolish();");
        }

        public int GetBuildingObjectIndex(BuildingObject buildingObject)
        {
            return baseBuildingManager.GetBuildingObjectIndex(buildingObject);
        }

        public BuildingObject GetBuildingObjectWithIndex(int index)
        {
            return baseBuildingManager.GetBuildingObjectWithIndex(index);
        }

        public bool HasBuildingObject(BuildingObject buildingObject)
        {
            return baseBuildingManager.HasBuildingObject(buildingObject);
        }

        /// <summary>
        /// Decided by building type alone; open state and queue space are not considered.
        /// </summary>
        public bool CanSolveNeed(Guest.Need.Type needType)
        {
            return Park.buildingsHandler.CanBuildingSolveNeed(needType, GetBuildingType());
        }

        /// <summary>
        /// Bounds are inclusive and only x and y are compared. Example: corners (0,0) and (10,10)
        /// accept (10,5) but reject (10.1,5).
        /// </summary>
        public bool IsPositionInsideBuilding(Vector3 position)
        {
            Vector3 ll = baseBuildingManager.GetBaseBuildingQuadrantSystem().GetLowerLeftPosition();
            Vector3 ur = baseBuildingManager.GetBaseBuildingQuadrantSystem().GetUpperRightPosition();

            return position.x >= ll.x && position.x <= ur.x && position.y >= ll.y && position.y <= ur.y;
        }

        public virtual bool HasWorkerPathfindingEntryPosition()
        {
            return true;
        }

        public Vector3 GetWorkerPathfindingEntryPosition()
        {
            return baseBuildingManager.GetWorkerPathfindingEntryPosition();
        }

        /// <summary>
        /// An existing entrance is removed through RemoveEntranceBuilding, not
        /// TryRemoveEntranceBuilding, so the queue checks and unregistering in the latter are not
        /// applied here. Returns the new entrance's entrance position, which is also pushed to the
        /// entity holder.
        /// </summary>
        public Vector3 SetEntrancePosition(Vector3 entrancePosition, BuildingObject.Dir buildingDir)
        {
            if (HasEntrance())
            {
                RemoveEntranceBuilding();
            }

            EntranceBuildingObject entranceBuildingObject = baseBuildingManager.AddBuildingEntrance(entrancePosition, buildingDir);

            // Update the entity position
            hasEntranceAndExitPositions.SetEntrancePosition(entranceBuildingObject.GetEntrancePosition());

            return entranceBuildingObject.GetEntrancePosition();
        }

        /// <summary>
        /// Removes any current exit first, then adds the new one and updates the entity holder. The
        /// return value of TryRemoveExitBuilding is not used.
        /// </summary>
        public Vector3 SetExitPosition(Vector3 exitPosition, BuildingObject.Dir buildingDir)
        {
            if (HasExit())
            {
                TryRemoveExitBuilding(baseBuildingManager.GetExitBuildingObject());
            }

            ExitBuildingObject exitBuildingObject = baseBuildingManager.AddBuildingExit(exitPosition, buildingDir);

            // Update the entity position
            hasEntranceAndExitPositions.SetExitPosition(exitBuildingObject.GetExitPosition());

            return exitBuildingObject.GetExitPosition();
        }

        public bool CanPlaceEntranceBuildingObject(UnityEngine.Vector2 position, BuildingObject.Dir buildingDir)
        {
            // An existing entrance is removed during this check itself, once placement has been
            // validated, so the old entrance and its queue are gone when true is returned. The
            // removal fails if guests are still queued.
            PosXY_Int quadrantPosition = GetBuildingQuadrantPosition(position);
            // The world position is converted into the building's own quadrant grid, and the
            // entrance footprint size depends on its direction.
            PosXY_Int quadrantSize = BuildingObject.GetSize(EntranceBuildingObject.GetGridInfo_Static(buildingDir));

            if (baseBuildingManager.IsValidWithSize(quadrantPosition, quadrantSize))
            {
                // We are inside the stuff
                List<PosXY_Int> quadrantPositionList_Entrance = EntranceBuildingObject.GetQuadrantPositionList_Entrance_Static(buildingDir);

                for (int i = 0; i < quadrantPositionList_Entrance.Count; i++)
                {
                    PosXY_Int gridPosition_Entrance = quadrantPositionList_Entrance[i];
                    gridPosition_Entrance = quadrantPosition + gridPosition_Entrance;

                    // Each entrance cell must sit on the outer ring of the building grid. Example:
                    // width 6, height 4 accepts cell (3,0) or (5,2), but rejects (3,2).
                    bool onWall = gridPosition_Entrance.x == 0 || gridPosition_Entrance.x == GetWidth() - 1 || gridPosition_Entrance.y == 0 || gridPosition_Entrance.y == GetHeight() - 1;

                    if (!onWall)
                    {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.MustBePlacedAlongWall));
                        return false;
                    }
                }

                List<PosXY_Int> quadrantEmptyPositionList_Entrance = EntranceBuildingObject.GetQuadrantEmptyPositionList_Entrance_Static(buildingDir);

                for (int i = 0; i < quadrantEmptyPositionList_Entrance.Count; i++)
                {
                    PosXY_Int emptyPosition = quadrantEmptyPositionList_Entrance[i];
                    emptyPosition = quadrantPosition + emptyPosition;
                    // A blocking cell is allowed when it belongs to the current entrance. This
                    // lets a new entrance overlap the one it replaces.
                    if (!baseBuildingManager.IsEmpty(emptyPosition) && (!HasEntrance() || baseBuildingManager.GetBuildingObject(emptyPosition) != baseBuildingManager.GetEntranceBuildingObject()))
                    {
                        return false;
                    }
                }
                // Removal is attempted only after every placement check has passed, so a rejected
                // position never removes the existing entrance.
                if (HasEntrance() && !TryRemoveEntranceBuilding())
                {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.MustRemoveQueueBeforeRemovingEntrance));
                    return false;
                }
                return true;
            }
            else
            {
                // Nope not ok cant be built
                return false;
            }
        }

        /// <summary>
        /// Same wall and space rules as the entrance check, with no exemption for the current exit
        /// and no removal. Overlapping the existing exit therefore fails.
        /// </summary>
        public bool CanPlaceExitBuildingObject(UnityEngine.Vector2 position, BuildingObject.Dir buildingDir)
        {
            PosXY_Int quadrantPosition = GetBuildingQuadrantPosition(position);
            PosXY_Int quadrantSize = BuildingObject.GetSize(ExitBuildingObject.GetGridInfo_Static(buildingDir));

            if (baseBuildingManager.IsValidWithSize(quadrantPosition, quadrantSize))
            {
                // We are inside the stuff
                List<PosXY_Int> quadrantPositionList_Exit = ExitBuildingObject.GetQuadrantPositionList_Exit_Static(buildingDir);

                for (int i = 0; i < quadrantPositionList_Exit.Count; i++)
                {
                    PosXY_Int gridPosition_Exit = quadrantPositionList_Exit[i];
                    gridPosition_Exit = quadrantPosition + gridPosition_Exit;

                    bool onWall = gridPosition_Exit.x == 0 || gridPosition_Exit.x == GetWidth() - 1 || gridPosition_Exit.y == 0 || gridPosition_Exit.y == GetHeight() - 1;

                    if (!onWall)
                    {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.MustBePlacedAlongWall));
                        return false;
                    }
                }

                List<PosXY_Int> quadrantEmptyPositionList_Exit = ExitBuildingObject.GetQuadrantEmptyPositionList_Exit_Static(buildingDir);

                for (int i = 0; i < quadrantEmptyPositionList_Exit.Count; i++)
                {
                    PosXY_Int emptyPosition = quadrantEmptyPositionList_Exit[i];
                    emptyPosition = quadrantPosition + emptyPosition;
                    if (!baseBuildingManager.IsEmpty(emptyPosition))
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                // Nope not ok cant be built
                return false;
            }
        }

        /// <summary>
        /// Ordinary objects only need valid, empty cells in the building grid; there is no
        /// wall-edge rule.
        /// </summary>
        public bool CanPlaceBuildingObject(UnityEngine.Vector2 position, PosXY_Int buildingQuadrantSize)
        {
            PosXY_Int quadrantPosition = GetBuildingQuadrantPosition(position);

            if (baseBuildingManager.IsValidAndEmptyWithSize(quadrantPosition, buildingQuadrantSize))
            {
                return true;
            }
            else
            {
                // Nope not ok cant be built
                return false;
            }
        }

        public bool HasEntrance()
        {
            return baseBuildingManager.HasEntranceBuilding();
        }

        public bool HasExit()
        {
            return baseBuildingManager.HasExitBuilding();
        }

        public int GetWidth()
        {
            return baseBuildingManager.GetBaseBuildingQuadrantSystem().GetWidth();
        }

        public int GetHeight()
        {
            return baseBuildingManager.GetBaseBuildingQuadrantSystem().GetHeight();
        }

        /// <summary>
        /// Adds walls over the rectangle without an emptiness check; the TryAddWall overloads below
        /// add a single wall only on an empty cell.
        /// </summary>
        public void AddWallMultiple(int x, int y, int width, int height)
        {
            this.baseBuildingManager.AddWallMultiple(x, y, width, height);
        }

        public void TryAddWall(int x, int y)
        {
            TryAddWall(new PosXY_Int(x,y));
        }

        public void TryAddWall(PosXY_Int posXY)
        {
            if (this.baseBuildingManager.IsEmpty(posXY))
            {
                this.baseBuildingManager.AddWallMultiple(posXY.x, posXY.y, 1, 1);
            }
        }

        /// <summary>
        /// The world position is converted with the building's own quadrant system before the
        /// emptiness check.
        /// </summary>
        public void TryAddWall(Vector3 worldPosition)
        {
            PosXY_Int posXY = this.baseBuildingManager.GetBuildingQuadrantPosition(worldPosition);
            if (this.baseBuildingManager.IsEmpty(posXY))
            {
                this.baseBuildingManager.AddWallMultiple(posXY.x, posXY.y, 1, 1);
            }
        }

        /// <summary>
        /// Dispatches on the object type found at the building-grid position. An empty cell does
        /// nothing.
        /// </summary>
        public virtual void RemoveBuilding(PosXY_Int posXY)
        {
            BuildingObject buildingObject = this.baseBuildingManager.GetBuildingObject(posXY);

            // is at position
            if (buildingObject != null)
            {
                
                switch (buildingObject)
                {
                    // Walls are not removed through this method.
                    case WallBuildingObject _:
                        // is wall
                        break;

                    case EntranceBuildingObject _:
                        // is entrance
                        if (!TryRemoveEntranceBuilding())
                        {
                            Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.MustRemoveQueueBeforeRemovingEntrance));
                        }
                        break;

                    // Exits are always removed; the base TryRemoveExitBuilding cannot fail.
                    case ExitBuildingObject _:
                        // is exit
                        TryRemoveExitBuilding(buildingObject);
                        break;
                    case SimpleItemSlotBuildingObject _:

                        // The slot is looked up near the snapped world position of the object's
                        // quadrant, with a search distance of 1.
                        SimpleSlot simpleSlot = GetSimpleItemSlotContainer().GetSlotNear(baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(buildingObject.GetQuadrantPosition()), 1);

                        if (simpleSlot == null)
                        {
                            Debug.LogError("Couldnt find matching slot!");
                        }

                        // IsEmpty is checked first, so a slot holding an item is never offered to
                        // TryRemoveSlot. The grid object is removed only after the container
                        // removed the slot.
                        if (simpleSlot.IsEmpty() && TryRemoveSlot(simpleSlot))
                        {
                            // This case happens only when its an SimpleItemSlot
                            baseBuildingManager.RemoveBuilding(buildingObject.GetQuadrantPosition());

                        }
                        else
                        {
                            Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.ItemSlotIsNotEmpty));
                        }

                        break;
                    // Other object types go to the virtual RemoveBuilding(BuildingObject). The
                    // base version only logs an error, so derived classes must override it for
                    // their own objects.
                    default:
                        // is something else, like worker/transporter/machines/items/etc.
                        RemoveBuilding(buildingObject);
                        break;
                }
            }
        }


        /// <summary>
        /// Clears the grid cells first, then the manager's exit reference. The base version always
        /// reports success.
        /// </summary>
        protected virtual bool TryRemoveExitBuilding(BuildingObject exitBuildingObject)
        {
            baseBuildingManager.RemoveBuilding(exitBuildingObject.GetQuadrantPosition());
            baseBuildingManager.RemoveExit();
            return true; // Removal worked
        }

        /// <summary>
        /// Order matters: the park-wide queue manager must agree before anything changes. The queue
        /// is then dropped from the park manager and from this building's queue manager, and only
        /// then is the entrance object removed. Returns false while guests wait in line.
        /// </summary>
        protected virtual bool TryRemoveEntranceBuilding()
        {
            if (Park.waitingQueueManager.CanRemoveWaitingQueue(GetWaitingQueue()))
            {
                // No guests in queue
                Park.waitingQueueManager.RemoveWaitingQueue(GetWaitingQueue());
                queueBuildingManager.RemoveWaitingQueue(GetWaitingQueue());
                RemoveEntranceBuilding();

                return true; // Removal worked
            }
            return false; // There are guests waiting in line
        }

        /// <summary>
        /// Expects an entrance to exist, because the entrance object is dereferenced without a
        /// check.
        /// </summary>
        protected virtual void RemoveEntranceBuilding()
        {
            baseBuildingManager.RemoveBuilding(baseBuildingManager.GetEntranceBuildingObject().GetQuadrantPosition());
            baseBuildingManager.RemoveEntrance();
        }

        protected bool TryRemoveSlot(SimpleSlot simpleSlot)
        {
            return GetSimpleItemSlotContainer().TryRemoveSlot(simpleSlot);
        }

        /// <summary>
        /// Fallback for object types this class does not handle.
        /// </summary>
        protected virtual void RemoveBuilding(BuildingObject buildingObject)
        {
            Debug.LogError("Unknown Building Object: " + buildingObject);
        }

        public PosXY_Int GetBuildingQuadrantPosition(Vector3 worldPosition)
        {
            return baseBuildingManager.GetBuildingQuadrantPosition(worldPosition);
        }

        public Vector3 GetBuildingWorldPositionSnapToQuadrant(Vector3 worldPosition)
        {
            return baseBuildingManager.GetBuildingWorldPositionSnapToQuadrant(worldPosition);
        }

        /// <summary>
        /// The base class accepts any size; overrides restrict it for TryModifySizeX and
        /// TryModifySizeY.
        /// </summary>
        public virtual bool IsSizeValid(PosXY_Int size)
        {
            return true;
        }

        /// <summary>
        /// Grows or shrinks the width by one column on the right side. Example: width 5, height 3,
        /// park lower-left (10,20). Expanding claims park cells (15,20) to (15,22); shrinking
        /// checks local columns 4 and 3 and releases (14,20) to (14,22).
        /// </summary>
        public void TryModifySizeX(bool expand)
        {
            int modifyCountX = expand ? 1 : -1;
            int modifyCountY = 0;
            PosXY_Int newSize = new PosXY_Int(GetWidth() + modifyCountX, GetHeight() + modifyCountY);

            if (!IsSizeValid(newSize))
            {
                Tooltip_UI_Warning.ShowWarning(expand ? BRT_Localization.GetString(BRT_Localization.Key.CanNotMakeBuildingBigger) : BRT_Localization.GetString(BRT_Localization.Key.CanNotMakeBuildingSmaller));
                return;
            }

            PosXY_Int lowerLeftQuadrantPosition = GetLowerLeftQuadrantPosition();

            // Runs for both expand and shrink. The current right edge column may hold only walls
            // or nothing, so an entrance or exit on that edge blocks resizing.
            for (int y = 0; y < GetHeight(); y++)
            {
                BuildingObject buildingObject = baseBuildingManager.GetBuildingObject(new PosXY_Int(GetWidth() - 1, y));
                if (buildingObject != null && !(buildingObject is WallBuildingObject))
                {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                    return;
                }
            }
            if (expand)
            {
                // Expand building by size
                if (!Park.buildingManager.IsValidAndEmptyWithSize(lowerLeftQuadrantPosition + new PosXY_Int(GetWidth(), 0), new PosXY_Int(1, GetHeight())))
                {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                    return;
                }
            }
            else
            {
                // Make building smaller by size
                for (int y = 0; y < GetHeight(); y++)
                {
                    // Shrinking also checks the column that becomes the new edge.
                    BuildingObject buildingObject = baseBuildingManager.GetBuildingObject(new PosXY_Int(GetWidth() - 2, y));

                    if (buildingObject != null && !(buildingObject is WallBuildingObject))
                    {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                        return;
                    }
                }
            }

            // GetWidth still returns the old width here, because the managers are resized only
            // afterwards. The column offsets therefore point just past the building when
            // expanding, and at its last column when shrinking.
            if (expand)
            {
                for (int y = 0; y < GetHeight(); y++)
                {
                    Park.buildingManager.AddParkBuildingObject(lowerLeftQuadrantPosition + new PosXY_Int(GetWidth(), y), this);
                }
            }
            else
            {
                for (int y = 0; y < GetHeight(); y++)
                {
                    Park.buildingManager.RemoveParkBuildingObject(lowerLeftQuadrantPosition + new PosXY_Int(GetWidth() - 1, y));
                }
            }

            // pathfinding must be a GridPathfinding for resizing; the as cast gives null for any
            // other V_IPathfinding.
            GridPathfindingSystem.GridPathfinding gridPathfinding = this.pathfinding as GridPathfindingSystem.GridPathfinding;

            gridPathfinding.ModifySize(modifyCountX, modifyCountY);
            this.baseBuildingManager.ModifySize(modifyCountX, modifyCountY);
        }

        /// <summary>
        /// Height counterpart of TryModifySizeX, working on the top row. Example: height 4, width
        /// 2, park lower-left (0,0). Expanding claims (0,4) and (1,4); shrinking checks local rows
        /// 3 and 2 and releases (0,3) and (1,3).
        /// </summary>
        public void TryModifySizeY(bool expand)
        {
            int modifyCountX = 0;
            int modifyCountY = expand ? 1 : -1;
            PosXY_Int newSize = new PosXY_Int(GetWidth() + modifyCountX, GetHeight() + modifyCountY);

            if (!IsSizeValid(newSize))
            {
                Tooltip_UI_Warning.ShowWarning(expand ? BRT_Localization.GetString(BRT_Localization.Key.CanNotMakeBuildingBigger) : BRT_Localization.GetString(BRT_Localization.Key.CanNotMakeBuildingSmaller));
                return;
            }

            PosXY_Int lowerLeftQuadrantPosition = GetLowerLeftQuadrantPosition();

            for (int x = 0; x < GetWidth(); x++)
            {
                BuildingObject buildingObject = baseBuildingManager.GetBuildingObject(new PosXY_Int(x, GetHeight() - 1));
                if (buildingObject != null && !(buildingObject is WallBuildingObject))
                {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                    return;
                }
            }

            if (expand)
            {
                // Expand building by size
                if (!Park.buildingManager.IsValidAndEmptyWithSize(lowerLeftQuadrantPosition + new PosXY_Int(0, GetHeight()), new PosXY_Int(GetWidth(), 1)))
                {
                    Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                    return;
                }
            }
            else
            {
                // Make building smaller by size
                for (int x = 0; x < GetWidth(); x++)
                {
                    PosXY_Int posXY = new PosXY_Int(x, GetHeight() - 2);
                    BuildingObject buildingObject = baseBuildingManager.GetBuildingObject(posXY);

                    if (buildingObject != null && !(buildingObject is WallBuildingObject))
                    {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.PositionOccupied));
                        return;
                    }
                }
            }

            if (expand)
            {
                for (int x = 0; x < GetWidth(); x++)
                {
                    Park.buildingManager.AddParkBuildingObject(lowerLeftQuadrantPosition + new PosXY_Int(x, GetHeight()), this);
                }
            }
            else
            {
                for (int x = 0; x < GetWidth(); x++)
                {
                    Park.buildingManager.RemoveParkBuildingObject(lowerLeftQuadrantPosition + new PosXY_Int(x, GetHeight() - 1));
                }
            }

            GridPathfindingSystem.GridPathfinding gridPathfinding = this.pathfinding as GridPathfindingSystem.GridPathfinding;

            gridPathfinding.ModifySize(modifyCountX, modifyCountY);
            this.baseBuildingManager.ModifySize(modifyCountX, modifyCountY);
        }

        // Building 
        public static World_Sprite PrintBackground(Vector3 lowerLeftPosition, Vector3 upperRightPosition, Sprite sprite = null, Color? backgroundColor = null)
        {
            // Adds 2.5 to downSide so the depth is perfect. Could use sortingOrders and elevation, but is fine like that.
            lowerLeftPosition = new Vector3(lowerLeftPosition.x, lowerLeftPosition.y - 2.5f);

            // Get the size
            Vector3 size = upperRightPosition - lowerLeftPosition;

            // Opaque white is used when a sprite is given but no color.
            Color backgroundColorValue = new Color(1f, 1f, 1f, 1f);
            if (backgroundColor.HasValue)
            {
                backgroundColorValue = backgroundColor.Value;
            }

            // Without a sprite, the white asset is used and the color is forced to translucent
            // black, replacing any backgroundColor passed in.
            if (sprite == null)
            {
                sprite = Assets.i.s_White;
                backgroundColorValue = new Color(0f, 0f, 0f, 0.2f); //default one
            }

            // The sprite is centered on the adjusted area. Example: corners (0,0) and (10,8)
            // become (0,-2.5) and a size of (10,10.5), centered at (5,2.75).
            World_Sprite world_Sprite =  World_Sprite.Create(lowerLeftPosition + (size * 0.5f), Vector3.one, sprite, backgroundColorValue, -1000);
            // Set the size
            world_Sprite.gameObject.GetComponent<SpriteRenderer>().drawMode = SpriteDrawMode.Tiled;
            world_Sprite.gameObject.GetComponent<SpriteRenderer>().size = new Vector2(size.x, size.y);
            // Tiled draw mode lets the sprite fill the size without stretching its texture. The
            // sorting order is set explicitly after creation.
            world_Sprite.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -5;

            return world_Sprite;
        }

        /// <summary>
        /// Both corners are shifted by the same offset, so the grid size is unchanged and only its
        /// placement moves. Example: nodeSize 10 shifts both corners by (5,5).
        /// </summary>
        protected static GridPathfinding CreateGridPathfinding(float nodeSize, Vector3 lowerLeftPosition, Vector3 upperRightPosition, bool addHalfNodeSizeOffset, bool printMap)
        {
            Vector3 offset = Vector3.zero;

            if (addHalfNodeSizeOffset)
            {
                // Shift by half a node size to correct the grid position.
                offset = new Vector3(nodeSize, nodeSize) * 0.5f;
            }

            GridPathfinding gridPathfinding = new GridPathfinding(lowerLeftPosition + offset, upperRightPosition + offset, nodeSize);

            if (printMap)
            {
                MyUtils.PrintMap(gridPathfinding);
            }
            return gridPathfinding;
        }
    }
}
