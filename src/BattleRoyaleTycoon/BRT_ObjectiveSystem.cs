/*
 * Runs a fixed chain of park objectives. One objective is active at a time, and the chain advances
 * by moving to the next member of the private Type enum in declaration order.
 * SetActiveObjectiveType picks a completion test for the new objective, which either passes at
 * once or subscribes to a game event, and each subscription adds its removal to the shared
 * ClearEvents delegate. When a test passes, CompleteObjective runs those removals, pays the reward
 * listed in TypeInfo, raises OnCompletedActiveObjective and activates the next type. Init must run
 * before FirstUpdate_New or FirstUpdate_Load, and Save and Load persist only the active type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
	/// <summary>
	/// All state is static, so there is one objective chain per running game, and CleanUp and Init
	/// reset it between sessions. Inside this class the name Type means the private nested enum,
	/// not System.Type.
	/// </summary>
	public static class BRT_ObjectiveSystem {

		/// <summary>
		/// Raised after the reward is paid and before the next objective is set, with the completed
		/// enum value boxed as the sender.
		/// </summary>
		public static event EventHandler OnCompletedActiveObjective;
		/// <summary>
		/// Raised at the end of every SetActiveObjectiveType call, including during loading and on
		/// the switch to Complete. When a new objective's test passes at once, the nested call for
		/// the following objective raises it first, so handlers read the latest objective on every
		/// call.
		/// </summary>
		public static event EventHandler OnChangedActiveObjective;
		/// <summary>
		/// Raised only by SetActiveObjectiveExtraString. SetActiveObjectiveType clears the string
		/// without raising it, so listeners of OnChangedActiveObjective should reread the extra
		/// string as well.
		/// </summary>
		public static event EventHandler OnChangedActiveObjectiveExtraString;

		/// <summary>
		/// The objective now in effect: None before a chain starts and Complete after the last one.
		/// </summary>
		private static Type activeObjectiveType;
		/// <summary>
		/// Holds one removal action per event subscription made for the active objective.
		/// CompleteObjective invokes it with no null check, so it must hold at least
		/// MyUtils.EmptyAction whenever a test can complete; Init and CompleteObjective both ensure
		/// this.
		/// </summary>
		private static Action ClearEvents;
		/// <summary>
		/// Progress text for counting objectives, such as the number of guests entertained so far.
		/// It stays empty for objectives that track no count.
		/// </summary>
		private static string activeObjectiveExtraString;

		private static void InitSubUnsub_Static() {

		}

		/// <summary>
		/// Detaches outside listeners and the active objective's own subscriptions, then returns
		/// the type to None. It can run before any Init because ClearEvents is invoked here with a
		/// null check.
		/// </summary>
		public static void CleanUp() {
			// Setting the event fields to null drops every external listener at once instead of
			// removing them one by one.
			OnCompletedActiveObjective = null;
			OnChangedActiveObjective = null;
			OnChangedActiveObjectiveExtraString = null;
			// ClearEvents is invoked and then set to null, so no handler from the previous session
			// stays attached to game events.
			ClearEvents?.Invoke();
			ClearEvents = null;
			activeObjectiveType = Type.None;
		}

		/// <summary>
		/// Resets all static state for a new session. It must come before FirstUpdate_New or
		/// FirstUpdate_Load so that ClearEvents is a valid delegate when the first test subscribes
		/// or completes.
		/// </summary>
		public static void Init() {
			CleanUp();
			InitSubUnsub_Static();
			// CleanUp leaves ClearEvents null, and CompleteObjective calls it directly, so it
			// needs a no-op starting value.
			ClearEvents = MyUtils.EmptyAction;
			activeObjectiveType = Type.None;
			activeObjectiveExtraString = "";
		}


		

		/// <summary>
		/// Starts a new game at the first objective, L1_1.
		/// </summary>
		public static void FirstUpdate_New() {
			SetStartingObjective();
		}

		/// <summary>
		/// Resumes from a string produced by Save.
		/// </summary>
		public static void FirstUpdate_Load(string save) {
			Load(save);
		}


		/// <summary>
		/// Only the objective type is stored. The counters built by TestEarnAmount and
		/// TestEntertainGuestAmount live in closures, so after loading they start again from zero.
		/// </summary>
		private static SaveObject GetSaveObject() {
			return new SaveObject {
				objectiveType = activeObjectiveType,
			};
		}

		/// <summary>
		/// JsonUtility writes the enum as its integer value, so reordering or inserting Type
		/// members changes which objective an existing save resumes at.
		/// </summary>
		public static string Save() {
			return JsonUtility.ToJson(GetSaveObject());
		}

		/// <summary>
		/// Relies on Init having run, because SetActiveObjectiveType adds subscriptions to
		/// ClearEvents without first invoking it. If the saved objective's test already passes, the
		/// chain advances during loading.
		/// </summary>
		public static void Load(string saveJson) {
			SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
			SetActiveObjectiveType(saveObject.objectiveType);
		}

		private static void SetStartingObjective() {
			Debug.Log("ObjectiveSystem Starting");
			SetActiveObjectiveType(Type.L1_1);
		}

		/// <summary>
		/// False both before a chain starts (None) and after the final objective (Complete).
		/// </summary>
		public static bool HasActiveObjective() {
			return activeObjectiveType != Type.None && activeObjectiveType != Type.Complete;
		}

		/// <summary>
		/// The title is recomputed on each call by the entry's text function, and the dictionary
		/// lookup throws for a type without an entry.
		/// </summary>
		public static string GetActiveObjectiveTitle() {
			return TypeInfo.GetTypeInfo(activeObjectiveType).GetText();
		}

		public static string GetActiveObjectiveExtraString() {
			return activeObjectiveExtraString;
		}

		/// <summary>
		/// Returns the GoldCost built in TypeInfo, which is already multiplied by 100 from the
		/// table's whole-unit value.
		/// </summary>
		public static GoldCost GetActiveObjectiveReward() {
			return TypeInfo.GetTypeInfo(activeObjectiveType).reward;
		}

		/// <summary>
		/// Stores the progress text and notifies listeners; the counting tests call this on every
		/// event they count.
		/// </summary>
		private static void SetActiveObjectiveExtraString(string activeObjectiveExtraString) {
			BRT_ObjectiveSystem.activeObjectiveExtraString = activeObjectiveExtraString;
			OnChangedActiveObjectiveExtraString?.Invoke(null, EventArgs.Empty);
		}

		/// <summary>
		/// Does not release earlier subscriptions, so callers must clear ClearEvents first, as
		/// CompleteObjective does, or start from a fresh Init. Every case except L1_ registers one
		/// completion test. A type with no case, such as Complete, registers nothing and therefore
		/// stays active.
		/// </summary>
		private static void SetActiveObjectiveType(Type type) {
			activeObjectiveType = type;
			// Reset without raising OnChangedActiveObjectiveExtraString; the
			// OnChangedActiveObjective raised at the end stands in for it.
			activeObjectiveExtraString = "";

			// A test that passes at once completes this objective inside the switch and recurses
			// into the next type. Several objectives can therefore clear in one call when the park
			// already meets them.
			switch (activeObjectiveType) {
				case Type.L1_1:
					// Counts completed buildings of the type, so it also passes at once when the
					// park already has one, for example after loading.
					TestBuildingAmount(BuildingsHandler.BuildingType.TargetPractice, 1);
					break;
				case Type.L1_2:
					// Only the first completed Target Practice is checked, and the recheck runs
					// whenever any BaseBuildingManager raises OnAnyBuildingAdded.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.TargetPractice, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.HasEntrance(), BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_3:
					TestFirstBuildingAction(BuildingsHandler.BuildingType.TargetPractice, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.HasExit(), BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_4:
					// Unlike the other building tests, this one never checks existing objects. It
					// completes only when a new lane is added after the objective starts.
					TestBuildingPlaced(BuildingObject.Type.TargetPractice_Lane);
					break;
				case Type.L1_5:
					// Counts objects of class SimpleItemSlotBuildingObject inside the first Target
					// Practice; one is enough.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.TargetPractice, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.GetBaseBuildingManager().GetAmountOfType(typeof(SimpleItemSlotBuildingObject)) >= 1, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_6:
					// The worker count is rechecked on every hire, and the objective completes at
					// six or more.
					TestActionOrSubscribe(() => Worker.GetWorkerAmount() >= 6, Worker.OnHiredWorker_SubUnsub);
					break;
				case Type.L1_7:
					// Rechecked when a worker is added to any building, but the predicate reads
					// only the first Target Practice.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.TargetPractice, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.GetWorkerCount() > 0, BaseBuildingComplete.OnAnyWorkerAdded_SubUnsub);
					break;
				case Type.L1_8:
					// Counts pistols held by the park's items handler and rechecks each time an
					// item is added.
					TestActionOrSubscribe(() => Park.itemsHandler.GetItemCountOfType(V_Item.Type.Pistol) >= 5, Park.itemsHandler.OnItemAdded_SubUnsub);
					break;
				case Type.L1_9:
					TestBuildingAmount(BuildingsHandler.BuildingType.Warehouse, 1);
					break;
				case Type.L1_10:
					// The immediate check passes a null sender, which this predicate rejects. This
					// objective and the next therefore complete only on an object added after they
					// become active.
					TestActionOrSubscribe((object sender, EventArgs e) => sender != null && sender is ParkPlacedObjectHandler.ParkPlacedObject.WaitingQueue, Park.parkPlacedObjectHandler.OnObjectAdded_SubUnsub);
					break;
				case Type.L1_11:
					TestActionOrSubscribe((object sender, EventArgs e) => sender != null && sender is ParkPlacedObjectHandler.ParkPlacedObject.GroundTile, Park.parkPlacedObjectHandler.OnObjectAdded_SubUnsub);
					break;
				case Type.L1_14:
					TestBuildingAmount(BuildingsHandler.BuildingType.FoodKiosk, 1);
					break;
				case Type.L1_15:
					TestBuildingAmount(BuildingsHandler.BuildingType.DrinkKiosk, 1);
					break;
				case Type.L1_16:
					TestBuildingAmount(BuildingsHandler.BuildingType.Bathroom, 1);
					break;
				case Type.L1_17:
					TestActionOrSubscribe(() => {
						// All three first buildings must exist and be open at the same moment. The
						// check reruns whenever any building's open state changes.
						BaseBuildingComplete foodKioskBuilding = Park.buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.FoodKiosk);
						BaseBuildingComplete drinkKioskBuilding = Park.buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.DrinkKiosk);
						BaseBuildingComplete bathroomBuilding = Park.buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.Bathroom);
						return foodKioskBuilding != null && foodKioskBuilding.IsOpenForGuests() &&
						drinkKioskBuilding != null && drinkKioskBuilding.IsOpenForGuests() &&
						bathroomBuilding != null && bathroomBuilding.IsOpenForGuests();
					}, BaseBuildingComplete.OnAnyIsOpenForGuestsChanged_SubUnsub);
					break;
				case Type.L1_18:
					TestActionOrSubscribe(() => {
						BaseBuildingComplete buildingComplete = Park.buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.Workshop);
						// Needs at least 2 workbenches and 4 Workshop_ItemSlot objects in the
						// first Workshop. Workbenches are counted by class and item slots by
						// BuildingObject.Type.
						return buildingComplete != null && buildingComplete.GetBaseBuildingManager().GetAmountOfType(typeof(Workshop.WorkbenchBuildingObject)) >= 2 && buildingComplete.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Workshop_ItemSlot) >= 4;
					}, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_19:
					TestFirstBuildingAction(BuildingsHandler.BuildingType.Workshop, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.GetWorkerCount() >= 2, BaseBuildingComplete.OnAnyWorkerAdded_SubUnsub);
					break;
				case Type.L1_19_1:
					TestActionOrSubscribe(() => {
						BaseBuildingComplete buildingComplete = Park.buildingsHandler.GetFirstBuildingComplete(BuildingsHandler.BuildingType.Workshop);
						if (buildingComplete != null) {
							// Only the newest entry of itemsRepairedCountList is compared with 2,
							// not a running total.
							Workshop.WorkshopDataLog workshopDataLog = buildingComplete.GetDataLog() as Workshop.WorkshopDataLog;
							return workshopDataLog.itemsRepairedCountList[workshopDataLog.itemsRepairedCountList.Count - 1] >= 2;
						} else {
							return false;
						}
					}, Workshop.OnAnyItemFullyRepaired_SubUnsub);
					break;
				case Type.L1_20:
					TestBuildingAmount(BuildingsHandler.BuildingType.Arena, 1);
					break;
				case Type.L1_21:
					// Needs two Arena_SpawnPositionWithItem objects in the first Arena.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.Arena, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_SpawnPositionWithItem) >= 2, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_22:
					// Casts to Arena.BuildingComplete to read the layout; the first Arena must be
					// in the Balanced layout.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.Arena, (BaseBuildingComplete buildingComplete) => buildingComplete != null && (buildingComplete as Arena.BuildingComplete).GetArenaLayout() == Arena.ArenaLayout.Balanced, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_22_1:
					TestFirstBuildingAction(BuildingsHandler.BuildingType.Arena, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.IsOpenForGuests(), BaseBuildingComplete.OnAnyIsOpenForGuestsChanged_SubUnsub);
					break;
				case Type.L1_22_2:
					// Compares the first Arena's newest guestCountList entry with 4, rechecked on
					// each sale logged by any DataLog.
					TestFirstBuildingAction(BuildingsHandler.BuildingType.Arena, (BaseBuildingComplete buildingComplete) => buildingComplete != null && buildingComplete.GetDataLog().guestCountList[buildingComplete.GetDataLog().guestCountList.Count - 1] >= 4, DataLog.OnAnyAddSale_SubUnsub);
					break;
				case Type.L1_23:
					TestBuildingAmount(BuildingsHandler.BuildingType.ShootingRange, 1);
					break;
				case Type.L1_24_1:
					TestActionOrSubscribe(() => Park.itemsHandler.GetItemCountOfType(V_Item.Type.Rifle) >= 5, Park.itemsHandler.OnItemAdded_SubUnsub);
					break;
				case Type.L1_26:
					TestBuildingAmount(BuildingsHandler.BuildingType.Laboratory, 1);
					break;
				case Type.L1_27:
					TestResearch(Research.Type.Arena_CTF_Small);
					break;
				case Type.L1_28:
					TestActionOrSubscribe(() => {
						// Scans every Arena, not just the first, for one in Capture the Flag mode,
						// rechecked when the buildings handler adds a building.
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag) {
								return true;
							}
						}
						return false;
					}, Park.buildingsHandler.OnAddedBuilding_SubUnsub);
					break;
				case Type.L1_29:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag) {
								Arena.BuildingComplete ctfBuilding = buildingComplete as Arena.BuildingComplete;
								// Any single Capture the Flag arena must hold six
								// Arena_SpawnPositionWithItem objects.
								if (ctfBuilding.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_SpawnPositionWithItem) >= 6) {
									return true;
								}
							}
						}
						return false;
					}, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_30:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag) {
								Arena.BuildingComplete ctfBuilding = buildingComplete as Arena.BuildingComplete;
								if (ctfBuilding.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_Flag) >= 1) {
									return true;
								}
							}
						}
						return false;
					}, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_31:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag) {
								Arena.BuildingComplete ctfBuilding = buildingComplete as Arena.BuildingComplete;
								if (ctfBuilding.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_Base) >= 2) {
									return true;
								}
							}
						}
						return false;
					}, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_32:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag) {
								Arena.BuildingComplete ctfBuilding = buildingComplete as Arena.BuildingComplete;
								// High walls and chest walls are summed; for example, 3 high walls
								// plus 1 chest wall reach the required 4.
								if (ctfBuilding.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_WallHigh) + ctfBuilding.GetBaseBuildingManager().GetAmountOfType(BuildingObject.Type.Arena_WallChest) >= 4) {
									return true;
								}
							}
						}
						return false;
					}, BaseBuildingManager.OnAnyBuildingAdded_SubUnsub);
					break;
				case Type.L1_33:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							// Both conditions must hold for the same arena: Capture the Flag mode
							// and open for guests.
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag && buildingComplete.IsOpenForGuests()) {
								return true;
							}
						}
						return false;
					}, BaseBuildingComplete.OnAnyIsOpenForGuestsChanged_SubUnsub);
					break;
				case Type.L1_33_1:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							// Compares each Capture the Flag arena's newest guest count with 6;
							// one arena reaching it is enough.
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.CaptureTheFlag && buildingComplete.GetDataLog().guestCountList[buildingComplete.GetDataLog().guestCountList.Count - 1] >= 6) {
								return true;
							}
						}
						return false;
					}, DataLog.OnAnyAddSale_SubUnsub);
					break;
				case Type.L1_34:
					TestBuildingAmount(BuildingsHandler.BuildingType.ShootingRange, 1);
					break;
				case Type.L1_35:
					TestActionOrSubscribe(() => Park.itemsHandler.GetItemCountOfType(V_Item.Type.Shotgun) >= 5, Park.itemsHandler.OnItemAdded_SubUnsub);
					break;
				case Type.L1_36:
					// The amount is in whole units, and TestEarnAmount multiplies it by 100 before
					// comparing.
					TestEarnAmount(3000);
					break;
				case Type.L1_37:
					// Rating thresholds in this chain are 15 here, then 50, 60, 70, 80 and 100 in
					// later objectives.
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 15, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				case Type.L1_38:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							// Needs one arena that is both Team Deathmatch and Medium size.
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.TeamDeathmatch && (buildingComplete as Arena.BuildingComplete).GetArenaSize() == Arena.ArenaSize.Medium) {
								return true;
							}
						}
						return false;
					}, Park.buildingsHandler.OnAddedBuilding_SubUnsub);
					break;
				case Type.L1_38_1:
					// Counts items of all types together, so any mix reaching 30 meets it.
					TestActionOrSubscribe(() => Park.itemsHandler.GetItemCount() >= 30, Park.itemsHandler.OnItemAdded_SubUnsub);
					break;
				case Type.L1_39:
					TestBuildingAmount(BuildingsHandler.BuildingType.AgilityTarget, 1);
					break;
				case Type.L1_40:
					// Counts guests from the moment the objective starts; L1_44 later starts a
					// fresh count of 100.
					TestEntertainGuestAmount(100);
					break;
				case Type.L1_41:
					TestResearch(Research.Type.ResearchSpeed_2);
					break;
				case Type.L1_42:
					TestResearch(Research.Type.ParkSize);
					break;
				case Type.L1_43:
					TestBuildingAmount(BuildingsHandler.BuildingType.FoodKiosk, 2);
					break;
				case Type.L1_44:
					TestEntertainGuestAmount(100);
					break;
				case Type.L1_45:
					TestEarnAmount(5000);
					break;
				case Type.L1_46:
					TestActionOrSubscribe(() => {
						List<BaseBuildingComplete> building_completeList = Park.buildingsHandler.GetBuildingCompleteList(BuildingsHandler.BuildingType.Arena);
						foreach (BaseBuildingComplete buildingComplete in building_completeList) {
							if ((buildingComplete as Arena.BuildingComplete).GetArenaGameModeType() == Arena.GameMode.Type.BattleRoyale && (buildingComplete as Arena.BuildingComplete).GetArenaSize() == Arena.ArenaSize.Medium) {
								return true;
							}
						}
						return false;
					}, Park.buildingsHandler.OnAddedBuilding_SubUnsub);
					break;
				case Type.L1_47:
					TestActionOrSubscribe(() => Worker.GetWorkerAmount() >= 40, Worker.OnHiredWorker_SubUnsub);
					break;
				case Type.L1_48:
					TestActionOrSubscribe(() => Park.itemsHandler.GetItemCountOfType(V_Item.Type.Shotgun_2) >= 5, Park.itemsHandler.OnItemAdded_SubUnsub);
					break;
				case Type.L1_49:
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 50, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				case Type.L1_50:
					TestEntertainGuestAmount(300);
					break;
				case Type.L1_51:
					TestBuildingAmount(BuildingsHandler.BuildingType.DuelShowdown, 1);
					break;
				case Type.L1_52:
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 60, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				case Type.L1_53:
					TestEarnAmount(10000);
					break;
				case Type.L1_54:
					TestBuildingAmount(BuildingsHandler.BuildingType.Bathroom, 2);
					break;
				case Type.L1_55:
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 70, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				case Type.L1_56:
					TestActionOrSubscribe(() => Worker.GetWorkerAmount() >= 60, Worker.OnHiredWorker_SubUnsub);
					break;
				case Type.L1_57:
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 80, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				case Type.L1_58:
					TestEntertainGuestAmount(1000);
					break;
				case Type.L1_59:
					TestActionOrSubscribe(() => Park.parkRating.GetRating() >= 100, Park.parkRating.OnRatingChanged_SubUnsub);
					break;
				// This end marker is never tested or rewarded. It switches straight to Complete,
				// which has no case and so holds no subscriptions.
				case Type.L1_:
					SetActiveObjectiveType(Type.Complete);
					break;
			}

			// Raised after the case runs, so when a test completed at once, listeners here already
			// see a later objective.
			OnChangedActiveObjective?.Invoke(null, EventArgs.Empty);
		}

		


		/// <summary>
		/// Counts OnAnyGuestLeftBuilding events from every building and completes once the count
		/// reaches amount. For example, with amount 100 the hundredth event sets the extra string
		/// to "100" and completes the objective.
		/// </summary>
		private static void TestEntertainGuestAmount(int amount) {
			// Captured by the handler, so each call starts its own counter at zero; the save does
			// not store it.
			int currentAmount = 0;
			EventHandler onAnyGuestLeftBuilding = (object sender, EventArgs e) => {
				currentAmount++;
				SetActiveObjectiveExtraString("" + currentAmount);
				if (currentAmount >= amount) {
					// Complete it
					CompleteActiveObjective();
				}
			};
			BaseBuildingComplete.OnAnyGuestLeftBuilding += onAnyGuestLeftBuilding;
			// Registers the removal of this exact handler instance so that CompleteObjective or
			// CleanUp can detach it.
			ClearEvents += () => { BaseBuildingComplete.OnAnyGuestLeftBuilding -= onAnyGuestLeftBuilding; };
		}

		/// <summary>
		/// Sums the int carried as sender by Bank.OnGoldAmountAdded, on the same 100-per-unit scale
		/// TypeInfo uses for rewards. For example, TestEarnAmount(3000) completes once the total
		/// reaches 300000. CompleteObjective pays the previous reward before this handler
		/// subscribes, so that reward is not part of the total.
		/// </summary>
		private static void TestEarnAmount(int amount) {
			int currentAmount = 0;
			EventHandler onGoldAmountAdded = (object sender, EventArgs e) => {
				// Unboxing requires each sender to be a boxed int.
				currentAmount += (int)sender;
				SetActiveObjectiveExtraString(Bank.GetGoldAmountString(currentAmount, true));
				if (currentAmount >= amount * 100) {
					// Complete it
					CompleteActiveObjective();
				}
			};
			// The subscription is paired with its removal on the next line, so the handler stops
			// counting as soon as the objective ends.
			Bank.OnGoldAmountAdded += onGoldAmountAdded;
			ClearEvents += () => { Bank.OnGoldAmountAdded -= onGoldAmountAdded; };
		}

		/// <summary>
		/// Completes on the first added BuildingObject of the given type anywhere in the park,
		/// without checking objects that already exist.
		/// </summary>
		private static void TestBuildingPlaced(BuildingObject.Type buildingObjectType) {
			MyUtils.EventHandlerClass.Create(BaseBuildingManager.OnAnyBuildingAdded_SubUnsub, (object sender, EventArgs e) => {
				BuildingObject buildingObject = sender as BuildingObject;
				if (buildingObject.GetBuildingObjectType() == buildingObjectType) {
					// Is this building
					CompleteActiveObjective();
				}
			}, ref ClearEvents);
		}

		/// <summary>
		/// Applies testAction to the first completed building of buildingType, which can be null,
		/// so every predicate passed here begins with a null check.
		/// </summary>
		private static void TestFirstBuildingAction(BuildingsHandler.BuildingType buildingType, Func<BaseBuildingComplete, bool> testAction, MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
			TestActionOrSubscribe(() => {
				BaseBuildingComplete buildingComplete = Park.buildingsHandler.GetFirstBuildingComplete(buildingType);
				return testAction(buildingComplete);
			}, subUnsubHandler);
		}

		/// <summary>
		/// Passes at once when the research is already unlocked; otherwise it rechecks on each
		/// research unlock.
		/// </summary>
		private static void TestResearch(Research.Type researchType) {
			TestActionOrSubscribe(() => Research.IsUnlocked(researchType), Research.OnResearchUnlocked_SubUnsub);
		}

		/// <summary>
		/// Compares the number of completed buildings with amount, rechecked when the buildings
		/// handler adds a building. For example, amount 2 for FoodKiosk needs a second kiosk.
		/// </summary>
		private static void TestBuildingAmount(BuildingsHandler.BuildingType buildingType, int amount) {
			TestActionOrSubscribe(() => Park.buildingsHandler.GetBuildingCompleteList(buildingType).Count >= amount, Park.buildingsHandler.OnAddedBuilding_SubUnsub);
		}

		/// <summary>
		/// This variant's test sees the event's sender and args. The subscribed handler completes
		/// whichever objective is active when the event fires.
		/// </summary>
		private static void TestActionOrSubscribe(Func<object, EventArgs, bool> testAction, MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
			if (testAction(null, EventArgs.Empty)) {
				// Complete it!
				CompleteActiveObjective();
			} else {
				// Subscribe
				MyUtils.EventHandlerClass.Create(subUnsubHandler, (object sender, EventArgs e) => {
					if (testAction(sender, e)) {
						// Complete active Objective
						CompleteActiveObjective();
					}
				}, ref ClearEvents);
			}
		}

		/// <summary>
		/// This variant is for tests that read park state only. Its subscribed handler is bound,
		/// through GetActionCompleteObjectiveIfTestAction, to the objective that was active when it
		/// subscribed.
		/// </summary>
		private static void TestActionOrSubscribe(Func<bool> testAction, MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
			if (testAction()) {
				// Complete it!
				CompleteActiveObjective();
			} else {
				// Subscribe
				MyUtils.EventHandlerClass.Create(subUnsubHandler, GetActionCompleteObjectiveIfTestAction(testAction, activeObjectiveType), ref ClearEvents);
			}
		}

		/// <summary>
		/// Captures goalType by value, so a late firing completes the objective it was made for and
		/// advances from that type rather than from the current one.
		/// </summary>
		private static Action GetActionCompleteObjectiveIfTestAction(Func<bool> testAction, Type goalType) {
			return () => {
				if (testAction()) {
					// Complete active Objective
					CompleteObjective(goalType);
				}
			};
		}

		/// <summary>
		/// Completes the active objective on the first firing of the given event, with no
		/// condition.
		/// </summary>
		private static void CompleteActiveObjectiveOnEvent (MyUtils.EventHandlerClass.SubUnsubHandler subUnsubHandler) {
			// Subscribe
			MyUtils.EventHandlerClass.Create(subUnsubHandler, () => {
				// Complete active Objective
				CompleteActiveObjective();
			}, ref ClearEvents);
		}


		private static void CompleteActiveObjective() {
			CompleteObjective(activeObjectiveType);
		}

		/// <summary>
		/// Order matters. Subscriptions are released first, so paying the reward and setting up the
		/// next objective cannot retrigger this objective's handlers. The reward is then paid,
		/// listeners are told, and the next enum member becomes active.
		/// </summary>
		private static void CompleteObjective(Type type) {
			ClearEvents();
			// Reset to a no-op so the next objective starts with an empty removal list and the
			// removals just run are not repeated.
			ClearEvents = MyUtils.EmptyAction;

			Debug.Log("CompletedObjective: " + type);
			GiveReward(type);
			OnCompletedActiveObjective?.Invoke(type, EventArgs.Empty);

			// Determine next active objective
			Type[] typeList = (Type[])Enum.GetValues(typeof(Type));
			// Enum.GetValues returns members sorted by value. That matches declaration order here
			// because no member has an explicit value, so completing L1_44 activates L1_38 because
			// of where L1_38 is declared.
			int currentIndex = Array.IndexOf(typeList, type);
			if (currentIndex != -1) {
				SetActiveObjectiveType(typeList[currentIndex + 1]);
			}
		}

		/// <summary>
		/// Looks up the reward, already multiplied by 100, and adds it to the bank.
		/// </summary>
		private static void GiveReward(Type type) {
			Bank.AddGoldAmount(TypeInfo.GetTypeInfo(type).reward);
		}

		/// <summary>
		/// Static table that pairs each objective with its reward and a function producing its
		/// title. Completion logic lives separately in SetActiveObjectiveType, so a new objective
		/// needs a Type member, a table entry and a switch case.
		/// </summary>
		private class TypeInfo {

			/// <summary>
			/// Evaluated on every GetText call rather than once, so each lambda that reads
			/// BRT_Localization produces fresh text.
			/// </summary>
			private Func<string> getTextFunc;
			/// <summary>
			/// The reward on the scaled unit: goldReward times 100.
			/// </summary>
			public GoldCost reward;

			/// <summary>
			/// Rewards are written in whole units; for example, 500 for L1_1 becomes
			/// GoldCost(50000). None and Complete pay 0 and have empty titles. An entry built from
			/// a plain string, such as L1_11, always shows that same text.
			/// </summary>
			public static readonly Dictionary<Type, TypeInfo> typeInfoDic = new Dictionary<Type, TypeInfo>() {
				{ Type.None,  new TypeInfo(
					0,
					"") },
				{ Type.Complete,  new TypeInfo(
					0,
					"") },
				{ Type.L1_1,  new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.TargetPractice))) },
				{ Type.L1_2,  new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.Entrance))) },
				{ Type.L1_3,  new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.Exit))) },
				{ Type.L1_4,  new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.TargetLane))) },
				{ Type.L1_5,  new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.ItemSlots))) },
				{ Type.L1_6,  new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.HireNumWorkers, "6")) },
				{ Type.L1_7,  new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.AssignNumWorkersToBuilding, "1x", BRT_Localization.GetString(BRT_Localization.Key.TargetPractice))) },
				{ Type.L1_8,  new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuyItem, "5x " + BRT_Localization.GetString(BRT_Localization.Key.Pistol))) },
				{ Type.L1_9,  new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Warehouse))) },
				{ Type.L1_10, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.WaitingQueue))) },
				{ Type.L1_11, new TypeInfo(
					100,
					"Place Exit Ground") },
				{ Type.L1_14, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk))) },
				{ Type.L1_15, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.DrinkKiosk))) },
				{ Type.L1_16, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Bathroom))) },
				{ Type.L1_17, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.OpenBuilding, BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk)) + ", " + 
						BRT_Localization.GetString(BRT_Localization.Key.DrinkKiosk) + ", " + 
						BRT_Localization.GetString(BRT_Localization.Key.Bathroom)) },
				{ Type.L1_18, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Workshop) + ", 2x " + BRT_Localization.GetString(BRT_Localization.Key.Workbench) + ", 4x " + BRT_Localization.GetString(BRT_Localization.Key.ItemSlots))) },
				{ Type.L1_19, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.AssignNumWorkersToBuilding, "2x", BRT_Localization.GetString(BRT_Localization.Key.Workshop))) },
				{ Type.L1_19_1, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.FullyRepairNumItems, "2")) },
				{ Type.L1_20, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.Duel))) },
				{ Type.L1_21, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.SpawnPositions))) },
				{ Type.L1_22, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.Walls)) + ", " + BRT_Localization.GetString(BRT_Localization.Key.Layout) + " " + Arena.GetArenaLayoutString(Arena.ArenaLayout.Balanced)) },
				{ Type.L1_22_1, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.OpenBuilding, BRT_Localization.GetString(BRT_Localization.Key.Arena))) },
				{ Type.L1_22_2, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuestsInBuilding, "4", BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.Duel))) },
				{ Type.L1_23, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.ShootingRange))) },
				{ Type.L1_24_1, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuyItem, "5x " + BRT_Localization.GetString(BRT_Localization.Key.Rifle))) },
				{ Type.L1_26, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Laboratory))) },
				{ Type.L1_27, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.ResearchResearchName, BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag) + " " + BRT_Localization.GetString(BRT_Localization.Key.Small))) },
				{ Type.L1_28, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag) + " " + Arena.GetArenaSizeString(Arena.ArenaSize.Small))) },
				{ Type.L1_29, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceAllSpawnPoints)) },
				{ Type.L1_30, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceFlagPosition)) },
				{ Type.L1_31, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceBothBasePositions)) },
				{ Type.L1_32, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.PlaceObject, BRT_Localization.GetString(BRT_Localization.Key.Walls))) },
				{ Type.L1_33, new TypeInfo(
					100,
					() => BRT_Localization.GetString(BRT_Localization.Key.OpenBuilding, BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag))) },
				{ Type.L1_33_1, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuestsInBuilding, "6", BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.CaptureTheFlag))) },
				{ Type.L1_34, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.ShootingRange))) },
				{ Type.L1_35, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuyItem, "5x " + BRT_Localization.GetString(BRT_Localization.Key.Shotgun))) },
				{ Type.L1_36, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EarnNum, "$3000.00")) },
				{ Type.L1_37, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "15")) },
				{ Type.L1_38, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.Arena) + " " + BRT_Localization.GetString(BRT_Localization.Key.TeamDeathmatch) + " " + Arena.GetArenaSizeString(Arena.ArenaSize.Medium))) },
				{ Type.L1_38_1, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuyNumWeapons, "30")) },
				{ Type.L1_39, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.AgilityTarget))) },
				{ Type.L1_40, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuests, "100")) },
				{ Type.L1_41, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.ResearchResearchName, BRT_Localization.GetString(BRT_Localization.Key.ResearchSpeed))) },
				{ Type.L1_42, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.ResearchResearchName, BRT_Localization.GetString(BRT_Localization.Key.ParkSize))) },
				{ Type.L1_43, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, "2x " + BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk))) },
				{ Type.L1_44, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuests, "100")) },
				{ Type.L1_45, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EarnNum, "$5000.00")) },
				{ Type.L1_46, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, "Battle Royale " + BRT_Localization.GetString(BRT_Localization.Key.Medium))) },
				{ Type.L1_47, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.HireNumWorkers, "40")) },
				{ Type.L1_48, new TypeInfo(
					500,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuyItem, "5x " + BRT_Localization.GetString(BRT_Localization.Key.Shotgun_2))) },
				{ Type.L1_49, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "50")) },
				{ Type.L1_50, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuests, "300")) },
				{ Type.L1_51, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, BRT_Localization.GetString(BRT_Localization.Key.DuelShowdown))) },
				{ Type.L1_52, new TypeInfo(
					3000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "60")) },
				{ Type.L1_53, new TypeInfo(
					3000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EarnNum, "$10000.00")) },
				{ Type.L1_54, new TypeInfo(
					1000,
					() => BRT_Localization.GetString(BRT_Localization.Key.BuildBuilding, "2x " + BRT_Localization.GetString(BRT_Localization.Key.Bathroom))) },
				{ Type.L1_55, new TypeInfo(
					3000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "70")) },
				{ Type.L1_56, new TypeInfo(
					2000,
					() => BRT_Localization.GetString(BRT_Localization.Key.HireNumWorkers, "60")) },
				{ Type.L1_57, new TypeInfo(
					3000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "80")) },
				{ Type.L1_58, new TypeInfo(
					10000,
					() => BRT_Localization.GetString(BRT_Localization.Key.EntertainNumGuests, "1000")) },
				{ Type.L1_59, new TypeInfo(
					10000,
					() => BRT_Localization.GetString(BRT_Localization.Key.AchieveNumParkRating, "100")) },
			};

			/// <summary>
			/// Throws KeyNotFoundException for a type that has no entry in the table.
			/// </summary>
			public static TypeInfo GetTypeInfo(Type type) => typeInfoDic[type];


			/// <summary>
			/// The given text is captured once and returned unchanged by GetText.
			/// </summary>
			public TypeInfo (int goldReward, string text) {
				this.getTextFunc = () => text;
				this.reward = new GoldCost(goldReward * 100);
			}
			/// <summary>
			/// Reads its text through Localization, not BRT_Localization, on each call.
			/// </summary>
			public TypeInfo (int goldReward, Localization.Key localizationKey) {
				this.getTextFunc = () => Localization.GetString(localizationKey);
				this.reward = new GoldCost(goldReward * 100);
			}
			public TypeInfo (int goldReward, Func<string> getTextFunc) {
				this.getTextFunc = getTextFunc;
				this.reward = new GoldCost(goldReward * 100);
			}

			public string GetText() => getTextFunc();
		}

		/// <summary>
		/// Wraps the type in an object so JsonUtility, which serializes an object's fields, can
		/// store it.
		/// </summary>
		[Serializable]
		private struct SaveObject {
			public Type objectiveType;
		}

		/// <summary>
		/// Declaration order is the objective order, and saves store the integer values. L1_38 sits
		/// after L1_44, so it runs at that point rather than where its name suggests.
		/// </summary>
		private enum Type {
			/// <summary>
			/// Must keep value 0, since that is the default of a fresh SaveObject and marks no
			/// active objective.
			/// </summary>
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
			L1_14,
			L1_15,
			L1_16,
			L1_17,
			L1_18,
			L1_19,
			L1_19_1,
			L1_20,
			L1_21,
			L1_22,
			L1_22_1,
			L1_22_2,
			L1_23,
			L1_24_1,
			L1_26,
			L1_27,
			L1_28,
			L1_29,
			L1_30,
			L1_31,
			L1_32,
			L1_33,
			L1_33_1,
			L1_34,
			L1_35,
			L1_36,
			L1_37,
			L1_38_1,
			L1_39,
			L1_40,
			L1_41,
			L1_42,
			L1_43,
			L1_44,
			L1_38,
			L1_45,
			L1_46,
			L1_47,
			L1_48,
			L1_49,
			L1_50,
			L1_51,
			L1_52,
			L1_53,
			L1_54,
			L1_55,
			L1_56,
			L1_57,
			L1_58,
			L1_59,

			/// <summary>
			/// End marker: reaching it switches straight to Complete without paying a reward.
			/// </summary>
			L1_,

			/// <summary>
			/// Final state. No test is registered for it, so nothing completes it and the chain
			/// stops here.
			/// </summary>
			Complete,
		}
	}

}
