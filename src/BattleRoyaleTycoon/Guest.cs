/*
 * Keeps the park's guests: a static registry of live guests whose averaged happiness feeds the
 * park rating, plus the per-guest parts nested here, namely a waiting-queue timer, happiness and
 * needs logic, need and happiness values, an event log, preferences, building desirability scoring
 * and a generated sprite sheet. Guest events about queues, buildings and items fan out to
 * WaitingQueueHandler, V_ObjectLogic_Happiness, GuestLog and Desires, which each subscribe in
 * their constructors, while every happiness event passes through Happiness.AddEvent and is then
 * logged into the guest's GuestLog and the shared GlobalGuestLog. Init must run before any guest
 * is constructed, since the constructor adds to guestList and log entries go to the global list.
 * Components that subscribe to static tick events drop that subscription on their own once the
 * guest's isDestroyed flag is set. Saving nests JsonUtility structs as JSON strings inside one
 * another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	/*
	 * Class for a Park Guest
	 * */
	public partial class Guest {
		/// <summary>
		/// Cursor for GetGuestSequential; it starts at -1 so the first call returns index 0.
		/// </summary>
		private static int guestSequentialIndex = -1;

		/// <summary>
		/// Every live guest: the private constructor adds it and DestroySelf removes it. The list
		/// is null until Init runs. A guest's position in it doubles as its save id
		/// (SaveId/LoadId), so a removal shifts the ids of all later guests.
		/// </summary>
		public static List<Guest> guestList;

		/// <summary>
		/// The world object that the logics below are attached to with AddActiveLogic; position
		/// queries and destruction go through it.
		/// </summary>
		private V_Object vObject;
		/// <summary>
		/// The AI logic added with AddAILogic; it is null while the park roaming AI is driving the
		/// guest, and RemoveAILogic checks its argument against it.
		/// </summary>
		private V_IObjectActiveLogic activeAILogic;
		/// <summary>
		/// Pathfinding handed in at construction; AddGuestParkRoamingAI makes it active again every
		/// time the roaming AI is restored.
		/// </summary>
		private V_IPathfinding roamPathfinding;
		/// <summary>
		/// Looked up from vObject during construction; SetActivePathfinding forwards to it.
		/// </summary>
		private V_ObjectLogic_PathfindingHandler pathfindingHandler;
		private V_ObjectLogic_GuestNeeds guestNeeds;
		private V_ObjectLogic_Happiness happinessLogic;
		/// <summary>
		/// Created lazily by GetGuestSpriteTexture or SetGuestSpriteWeapon; the constructor
		/// triggers that before subscribing to its OnTextureChanged.
		/// </summary>
		private GuestSprite guestSprite;
		public string name;
		public Needs needs;
		public Happiness happiness;
		private Desires desires;
		public Preferences preferences;
		/// <summary>
		/// Every building the guest entered, appended in GuestEnteredBuilding before
		/// OnEnteredBuilding fires; a building entered twice appears twice.
		/// </summary>
		public List<BaseBuildingComplete> enteredBuildingCompleteList;
		public GuestLog guestLog;
		public WaitingQueueHandler waitingQueueHandler;
		/// <summary>
		/// TimeTickSystem time when the guest was constructed, replaced by the saved value on Load;
		/// GetAvgHappiness only counts guests whose value is above its cutoff.
		/// </summary>
		private int spawnTick;
		/// <summary>
		/// Per-guest copy of the guest sprite-sheet material, so changing its mainTexture affects
		/// this guest only.
		/// </summary>
		private Material material;
		/// <summary>
		/// Set first thing in DestroySelf. Tick handlers in WaitingQueueHandler, GuestLog and
		/// Desires check it and unsubscribe on their next tick, and Happiness_OnHappinessEvent
		/// skips the popup once it is set.
		/// </summary>
		private bool isDestroyed;

		/// <summary>
		/// Static events: their subscribers outlive individual guests and are only cleared by
		/// CleanUp.
		/// </summary>
		public static event EventHandler OnGuestCreated;
		public static event EventHandler OnGuestDestroyed;

		/// <summary>
		/// Resets shared state so a new Init starts without earlier listeners or log entries: it
		/// clears the global log and drops every subscriber of the two static events. guestList
		/// itself is replaced by Init, not here.
		/// </summary>
		public static void CleanUp() {
			GlobalGuestLog.CleanUp();
			
			OnGuestCreated = null;
			OnGuestDestroyed = null;
		}

		public static void Init() {
			// CleanUp runs first so the global log and the static events start empty.
			CleanUp();

			guestList = new List<Guest>();

			GlobalGuestLog.Init();

			// The park rating update runs on every OnTimeTick_100 event; the handler is added each
			// time Init is called.
			TimeTickSystem.OnTimeTick_100 += TimeTickSystem_OnTimeTick_100;
		}

		private static void TimeTickSystem_OnTimeTick_100(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
			CalculateParkReputationHappiness();
		}

		/// <summary>
		/// Pushes the average happiness into the park rating only when at least one guest passes
		/// the spawn-tick filter, because GetAvgHappiness returns 0 for an empty sample and that 0
		/// would otherwise be recorded as a real average.
		/// </summary>
		private static void CalculateParkReputationHappiness() {
			// Only guests whose spawnTick is greater than 1500 count here, so guests constructed
			// at or before that tick are never included.
			float avgGuestHappiness = GetAvgHappiness(1500, out int guestCount);
			if (guestCount > 0) {
				Park.parkRating.AddGuestAvgHappiness(avgGuestHappiness);
			}
		}

		/// <summary>
		/// Same filter as the rating update (spawnTick above 1500); returns 0 when no guest
		/// qualifies.
		/// </summary>
		public static float GetAvgHappiness() {
			return GetAvgHappiness(1500, out int guestCount);
		}

		/// <summary>
		/// Sums the integer happiness of guests with spawnTick strictly greater than spawnTickMin
		/// and divides by their count. Example: two qualifying guests at 60 and 81 give 141 / 2 =
		/// 70.5, and guestCount comes back as 2. Requires guestList to have been created by Init.
		/// </summary>
		public static float GetAvgHappiness(int spawnTickMin, out int guestCount) {
			int totalHappiness = 0;
			guestCount = 0;
			foreach (Guest guest in guestList) {
				if (guest.spawnTick > spawnTickMin) {
					totalHappiness += guest.happiness.amount;
					guestCount++;
				}
			}
			// Multiplying by 1f makes the division floating point (70.5 rather than 70), and
			// Mathf.Max(1, ...) turns an empty sample into 0 / 1 = 0 instead of a division by
			// zero.
			float amount = totalHappiness * 1f / Mathf.Max(1, guestCount);
			return amount;
		}

		public static int GetGuestAmount() {
			// Returns 0 before Init has created the list.
			return guestList == null ? 0 : guestList.Count;
		}

		public static Guest GetGuest() {
			// The list must not be empty: Random.Range(0, 0) returns 0 and indexing an empty list
			// then throws. With ints the upper bound is exclusive, so every index from 0 to Count
			// - 1 can come up.
			return guestList[UnityEngine.Random.Range(0, guestList.Count)];
		}

		public static Guest GetGuestSequential() {
			// The shared cursor only moves forward; nothing in this class resets or wraps it, so
			// calls must stop before it passes Count - 1 or the lookup below throws.
			guestSequentialIndex++;
			return guestList[guestSequentialIndex];
		}

		/// <summary>
		/// Wrapper struct because JsonUtility serializes objects, not a bare list; the whole guest
		/// list is stored as one string field.
		/// </summary>
		[System.Serializable]
		private struct MainSaveObject {
			public string guestListSave;
		}

		private static MainSaveObject GetMainSaveObject() {
			// MyUtils.Save_List_Json turns each guest into JSON through Save_Single_Static and
			// packs the results into a single string.
			return new MainSaveObject {
				guestListSave = MyUtils.Save_List_Json<Guest>(Guest.guestList, Save_Single_Static),
			};
		}

		public static string Save_Static() {
			MainSaveObject mainSaveObject = GetMainSaveObject();
			// The result nests guest JSON inside a string field, and each guest's JSON in turn
			// nests its components' JSON strings.
			return JsonUtility.ToJson(mainSaveObject);
		}

		/// <summary>
		/// Rebuilds guests from a Save_Static string; each element goes through Load, which runs
		/// the private constructor and so adds the guest to guestList. Init must already have run,
		/// and guests loaded this way skip Create, so they get no entry-park happiness and
		/// OnGuestCreated is not raised.
		/// </summary>
		public static void Load_Static(string saveJson, V_IPathfinding pathfinding) {
			MainSaveObject mainSaveObject = JsonUtility.FromJson<MainSaveObject>(saveJson);

			// pathfinding becomes each loaded guest's roam pathfinding.
			MyUtils.Load_List_Json(mainSaveObject.guestListSave, save => Load(save, pathfinding));
		}

		/// <summary>
		/// Tracks whether the guest is standing in a waiting queue and for how many ticks. The flag
		/// goes up on OnEnteredQueue and down on OnLeftQueue or OnEnteredBuilding; OnAddedToQueue
		/// changes nothing here, so time spent walking to a queue is not counted.
		/// </summary>
		public class WaitingQueueHandler {
			Guest guest;
			/// <summary>
			/// True only between OnEnteredQueue and the next OnLeftQueue or OnEnteredBuilding.
			/// </summary>
			bool inWaitingQueue;
			BaseBuildingComplete baseBuildingComplete;
			/// <summary>
			/// Reset to 0 when a queue is entered but not when it is left, so after the guest
			/// enters a building it still holds the wait just finished. The happiness logic and
			/// GuestLog both read it from their OnEnteredBuilding handlers, and because this class
			/// only clears the flag there, they get the same value whichever subscriber runs first.
			/// </summary>
			int waitingQueueTicks;

			public WaitingQueueHandler(Guest guest) {
				this.guest = guest;

				inWaitingQueue = false;
				baseBuildingComplete = null;

				// Subscribes to a static tick event. The handler unsubscribes itself on the first
				// tick after the guest is destroyed.
				TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;

				// These handlers run in subscription order alongside the other components that
				// hook the same guest events.
				guest.OnAddedToQueue += Guest_OnAddedToQueue;
				guest.OnEnteredQueue += Guest_OnEnteredQueue;
				guest.OnLeftQueue += Guest_OnLeftQueue;
				guest.OnEnteredBuilding += Guest_OnEnteredBuilding;
				guest.OnLeftBuilding += Guest_OnLeftBuilding;
			}

			/// <summary>
			/// Raised once per tick while the guest is in a queue, after the counter has been
			/// increased, so listeners see the new count.
			/// </summary>
			public event EventHandler OnIncreasedWaitingQueueTick;

			private void TimeTickSystem_OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
				// Once the guest is destroyed the handler removes itself and returns, so neither
				// the counter nor OnIncreasedWaitingQueueTick advances again.
				if (guest.isDestroyed) {
					TimeTickSystem.OnTimeTick -= TimeTickSystem_OnTimeTick;
					return;
				}
				if (IsInWaitingQueue()) {
					// One tick of waiting; GetWaitingQueueSeconds converts the count to seconds.
					waitingQueueTicks++;
					if (OnIncreasedWaitingQueueTick != null) OnIncreasedWaitingQueueTick(this, EventArgs.Empty);
				}
			}

			private void Guest_OnLeftBuilding(object sender, BaseBuildingCompleteEventArgs e) {
			}

			private void Guest_OnEnteredBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				// Entering the building ends the wait even if no OnLeftQueue was raised before it.
				inWaitingQueue = false;
			}

			private void Guest_OnLeftQueue(object sender, BaseBuildingCompleteEventArgs e) {
				inWaitingQueue = false;
			}

			private void Guest_OnEnteredQueue(object sender, BaseBuildingCompleteEventArgs e) {
				// Started waiting
				inWaitingQueue = true;
				// Counting restarts so every queue visit is measured on its own.
				waitingQueueTicks = 0;
				// Kept so the queue-length happiness events can name the building being waited
				// for.
				this.baseBuildingComplete = e.baseBuildingComplete;
			}

			private void Guest_OnAddedToQueue(object sender, BaseBuildingCompleteEventArgs e) {
			}

			public bool IsInWaitingQueue() {
				return inWaitingQueue;
			}

			public int GetWaitingQueueTicks() {
				return waitingQueueTicks;
			}

			public float GetWaitingQueueSeconds() {
				// Ticks times the tick length. For example, if GetTickTimeAmount returned 0.2, 250
				// ticks would give 50 seconds.
				return waitingQueueTicks * TimeTickSystem.GetTickTimeAmount();
			}

			public BaseBuildingComplete GetBaseBuildingComplete() {
				return baseBuildingComplete;
			}

		}

		/// <summary>
		/// Active logic that turns the guest's situation into Happiness events. Some events come
		/// straight from guest events (entering or leaving a building, grabbing an item, each queue
		/// tick) and are added every time they apply; others are polled in Update and go through
		/// TryAddHappinessEventWithCooldown, which limits how often each event type can repeat.
		/// </summary>
		public class V_ObjectLogic_Happiness : V_IObjectActiveLogic {
			private V_Object parentObject;
			private Guest guest;
			private Happiness happiness;

			/// <summary>
			/// Constructed with 1f; its trigger drives the needs checks and also counts down the
			/// per-event cooldowns.
			/// </summary>
			private V_ICooldown needsCooldown;
			/// <summary>
			/// Constructed with 10f; its trigger runs the park-wide checks (area appeal, queues,
			/// prices, rating, preferences).
			/// </summary>
			private V_ICooldown parkTestCooldown;

			/// <summary>
			/// Set by GoingToLeavePark; afterwards the park-area appeal checks are skipped.
			/// </summary>
			private bool isLeaving;

			/// <summary>
			/// One countdown per Happiness.EventType, indexed by the enum's int value.
			/// ReduceHappinessEventCooldownTicks lowers every entry by one on each needsCooldown
			/// trigger, a polled event may fire only while its entry is 0 or below, and firing sets
			/// the entry to the cooldown passed in. Example: LowHunger fired with 200 cannot fire
			/// again for 200 needsCooldown triggers.
			/// </summary>
			private int[] happinessEventTickCooldownArray;

			// Constructor
			public V_ObjectLogic_Happiness(V_Object parentObject, Guest guest, Happiness happiness) {
				this.parentObject = parentObject;
				this.guest = guest;
				this.happiness = happiness;

				isLeaving = false;

				needsCooldown = new V_ICooldown_Class(1f, true);
				parkTestCooldown = new V_ICooldown_Class(10f, true);

				// Sized from the enum so (int)eventType is always a valid index; this holds
				// because EventType members have no explicit values and run from 0 upward.
				happinessEventTickCooldownArray = new int[Happiness.EventTypeArr.Length];
				for (int i = 0; i < happinessEventTickCooldownArray.Length; i++) {
					// Random.Range with ints excludes the upper bound, so each entry starts
					// between 100 and 299: no polled event can fire for that many needsCooldown
					// triggers, and guests created together do not all fire the same event at the
					// same moment.
					happinessEventTickCooldownArray[i] = UnityEngine.Random.Range(100, 300);
				}

				// These subscriptions are not removed anywhere in this class; they live as long as
				// the guest object.
				guest.OnEnteredQueue += Guest_OnEnteredQueue;
				guest.OnLeftQueue += Guest_OnLeftQueue;
				guest.OnEnteredBuilding += Guest_OnEnteredBuilding;
				guest.OnLeftBuilding += Guest_OnLeftBuilding;
				guest.OnGrabbedItem += Guest_OnGrabbedItem;
				guest.OnDroppedItem += Guest_OnDroppedItem;
				// guest.waitingQueueHandler must already exist, which is why the Guest constructor
				// creates it before this logic.
				guest.waitingQueueHandler.OnIncreasedWaitingQueueTick += WaitingQueueHandler_OnIncreasedWaitingQueueTick;

			}

			public V_Object GetParentObject() {
				return parentObject;
			}

			/// <summary>
			/// One-time bonus for how well known the park is, called from Guest.Create only. A
			/// rating of 0.8 or more gives EntryParkFamous, 0.5 or more gives EntryParkKnown, and
			/// anything lower adds nothing.
			/// </summary>
			public void GuestEnteredPark() {
				if (Park.parkRating.GetRatingNormalized() >= .80f) {
					// Excellent Park
					happiness.AddEvent(Happiness.EventType.EntryParkFamous);
				} else if (Park.parkRating.GetRatingNormalized() >= .50f) {
					// Good Park
					happiness.AddEvent(Happiness.EventType.EntryParkKnown);
				}
			}

			/// <summary>
			/// Runs on every queue tick. The tick count is compared with ==, so each event fires
			/// exactly once per queue visit: WaitingQueueTooLong at the tick for 150 seconds and
			/// WaitingQueueWayTooLong at the tick for 300 seconds. Entering another queue resets
			/// the count, so both can fire again there. These events skip the cooldown array.
			/// </summary>
			private void WaitingQueueHandler_OnIncreasedWaitingQueueTick(object sender, EventArgs e) {
				float maxWaitingQueueSeconds = 50f * 3;
				if (guest.waitingQueueHandler.GetWaitingQueueTicks() == TimeTickSystem.GetTickFromSeconds(maxWaitingQueueSeconds)) {
					happiness.AddEvent(Happiness.EventType.WaitingQueueTooLong, guest.waitingQueueHandler.GetBaseBuildingComplete());
				}
				float maxWaitingQueueSeconds2 = 50f * 6;
				if (guest.waitingQueueHandler.GetWaitingQueueTicks() == TimeTickSystem.GetTickFromSeconds(maxWaitingQueueSeconds2)) {
					happiness.AddEvent(Happiness.EventType.WaitingQueueWayTooLong, guest.waitingQueueHandler.GetBaseBuildingComplete());
				}
			}

			private void Guest_OnDroppedItem(object sender, ParkItemEventArgs e) {
				// Guest dropped item
				float durabilityPercent = e.parkItem.GetVItem().GetDurabilityPercent();
			}

			/// <summary>
			/// Grabbing an item can add several events at once, and none of them use the cooldown
			/// array. A tier 3 item always adds ItemHighQuality. Durability then picks one branch:
			/// 1.0 or more gives ItemExcellentDurability, 0.1 or less ItemTerribleDurability, 0.3
			/// or less ItemBadDurability, and anything between 0.3 and 1.0 adds nothing; 0.05, for
			/// example, hits the terrible branch first and never the bad one.
			/// </summary>
			private void Guest_OnGrabbedItem(object sender, ParkItemEventArgs e) {
				// Guest grabbed item
				float durabilityPercent = e.parkItem.GetVItem().GetDurabilityPercent();
				if (e.parkItem.GetTier() == 3) {
					happiness.AddEvent(Happiness.EventType.ItemHighQuality, e.parkItem);
				}
				if (durabilityPercent >= 1f) {
					// Excellent durability
					happiness.AddEvent(Happiness.EventType.ItemExcellentDurability, e.parkItem);
				} else if (durabilityPercent <= .1f) {
					// Terrible durability
					happiness.AddEvent(Happiness.EventType.ItemTerribleDurability, e.parkItem);
				} else if (durabilityPercent <= .3f) {
					// Bad durability
					happiness.AddEvent(Happiness.EventType.ItemBadDurability, e.parkItem);
				}
				// When the item's weapon family matches the preferred one, a 50-in-100 chance test
				// decides whether LoveThisWeapon is added.
				if (V_Item.GetWeaponType(e.parkItem.GetItemType()) == guest.preferences.weaponType) {
					if (MyUtils.TestChance(50, 100)) {
						happiness.AddEvent(Happiness.EventType.LoveThisWeapon, e.parkItem);
					}
				}
			}

			/// <summary>
			/// Judges a building when the guest leaves it. Arenas are scored on four preference
			/// matches plus appeal and item count; other buildings are scored only if they can
			/// solve excitement, on weapon family and building type. Events here skip the cooldown
			/// array.
			/// </summary>
			private void Guest_OnLeftBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				// Guest left building
				Park.BuildingsHandler.BuildingType leftBuildingType = e.baseBuildingComplete.GetBuildingType();
				Preferences preferences = guest.preferences;
				if (e.baseBuildingComplete.IsArena()) {
					// Arena
					Arena.BuildingComplete arenaBuildingComplete = e.baseBuildingComplete as Arena.BuildingComplete;
					Arena arena = (e.baseBuildingComplete as Arena.BuildingComplete).arena;

					// Counts matches out of four. A None size or layout preference counts as a
					// match, while weapon family and game mode must match exactly. Example: size
					// preference None, layout different, weapon family equal, game mode different
					// gives 2, hence BuildingGood.
					int buildingMatch = 0;
					if (preferences.arenaSize == Arena.ArenaSize.None || arenaBuildingComplete.GetArenaSize() == preferences.arenaSize) {
						buildingMatch += 1;
					}
					if (preferences.arenaLayout == Arena.ArenaLayout.None || arenaBuildingComplete.GetArenaLayout() == preferences.arenaLayout) {
						buildingMatch += 1;
					}
					if (V_Item.GetWeaponType(arenaBuildingComplete.buildingWeaponType.GetWeaponItemType()) == preferences.weaponType) {
						buildingMatch += 1;
					}
					if (arenaBuildingComplete.GetArenaGameModeType() == preferences.gameModeType) {
						buildingMatch += 1;
					}
					// 0 or 1 matches add nothing; 2, 3 and 4 add BuildingGood, BuildingExcellent
					// and ArenaPerfectPreferences.
					switch (buildingMatch) {
						case 2: happiness.AddEvent(Happiness.EventType.BuildingGood, e.baseBuildingComplete); break;
						case 3: happiness.AddEvent(Happiness.EventType.BuildingExcellent, e.baseBuildingComplete); break;
						case 4: happiness.AddEvent(Happiness.EventType.ArenaPerfectPreferences, e.baseBuildingComplete); break;
					}

					// Average environment value of the arena: 0.3 or below adds BuildingBland, 0.8
					// or above adds BuildingAppealing, values between add nothing.
					float environmentAppealNormalized = arenaBuildingComplete.arena.GetAverageEnvironmentValueNormalized();
					if (environmentAppealNormalized <= .3f) {
						// Low environment appeal
						happiness.AddEvent(Happiness.EventType.BuildingBland, e.baseBuildingComplete);
					} else if (environmentAppealNormalized >= .8f) {
						// High environment appeal
						happiness.AddEvent(Happiness.EventType.BuildingAppealing, e.baseBuildingComplete);
					}

					// Placed Items evaluation
					int placedItemCount = arenaBuildingComplete.arena.GetPlacedItemCount();
					// Placed items are compared with the game mode's maximum player count. With a
					// maximum of 4: up to 4 items gives BuildingShouldHaveMoreItems, 12 or more
					// gives BuildingHasWayTooManyItems, 8 to 11 gives BuildingLoveItems when at
					// least two item varieties are placed, and 5 to 7 adds nothing. The 3x test
					// comes before the 2x test so the larger count wins.
					int arenaPlayerAmountMax = arena.gameMode.GetPlayerCountMax();
					if (placedItemCount <= arenaPlayerAmountMax) {
						// Too few
						happiness.AddEvent(Happiness.EventType.BuildingShouldHaveMoreItems, e.baseBuildingComplete);
					} else if (placedItemCount >= arenaPlayerAmountMax * 3) {
						// Way too many
						happiness.AddEvent(Happiness.EventType.BuildingHasWayTooManyItems, e.baseBuildingComplete);
					} else if (placedItemCount >= arenaPlayerAmountMax * 2) {
						// Surpasses required items by double
						int placedItemVarietyCount = arenaBuildingComplete.arena.GetPlacedItemVarietyCount();
						if (placedItemVarietyCount >= 2) {
							// There is more than 2 types of items. Good
							happiness.AddEvent(Happiness.EventType.BuildingLoveItems, e.baseBuildingComplete);
						}
					} else {
						// Surpasses required items but not excessive. Don't notice
					}
				} else {
					// Non-arena buildings that cannot solve excitement add nothing.
					if (Park.buildingsHandler.CanBuildingSolveExcitement(leftBuildingType)) {
						V_Item.Type weaponType = V_Item.GetWeaponType(e.baseBuildingComplete.buildingWeaponType.GetWeaponItemType());
						// One point for the preferred weapon family and one for the preferred
						// excitement building type: 1 gives BuildingGood, 2 gives
						// BuildingExcellent, 0 adds nothing.
						int buildingMatch = 0;
						if (weaponType == preferences.weaponType) {
							buildingMatch += 1;
						}
						if (e.baseBuildingComplete.GetBuildingType() == guest.preferences.excitementBuildingType) {
							buildingMatch += 1;
						}
						switch (buildingMatch) {
							case 1: happiness.AddEvent(Happiness.EventType.BuildingGood, e.baseBuildingComplete); break;
							case 2: happiness.AddEvent(Happiness.EventType.BuildingExcellent, e.baseBuildingComplete); break;
						}
					} else {
						// Building doesn't solve boredom at all
					}
				}
			}

			private void Guest_OnLeftQueue(object sender, BaseBuildingCompleteEventArgs e) {
				// Guest left queue
			}

			/// <summary>
			/// Runs when the guest enters a building. The wait time is the count still held from
			/// the most recent queue, so a guest who has never queued reads 0 and also counts as
			/// quick.
			/// </summary>
			private void Guest_OnEnteredBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				// Guest entered building
				// Check Waiting Queue Time
				float maxQueueWaitingSeconds = 50f;
				// Under 50 seconds of waiting adds WaitingQueueQuick.
				if (guest.waitingQueueHandler.GetWaitingQueueSeconds() < maxQueueWaitingSeconds) {
					// Waiting queue quick time
					happiness.AddEvent(Happiness.EventType.WaitingQueueQuick, e.baseBuildingComplete);
				}

				if (e.baseBuildingComplete.IsArena()) {
					Arena.BuildingComplete arenaBuildingComplete = e.baseBuildingComplete as Arena.BuildingComplete;

					// Expected price is the arena's base gold cost times CalculateArenaValue,
					// rounded. Example: base 100 and value 1.35 give 135; a cost of 150 is above
					// 148.5 and adds BuildingExpensive, a cost of 120 is below 121.5 and adds
					// BuildingGreatValue, and costs from 121.5 to 148.5 add nothing.
					float arenaValue = guest.CalculateArenaValue(arenaBuildingComplete);
					int arenaBaseGoldAmount = Mathf.RoundToInt(arenaBuildingComplete.GetArenaBaseGoldCostAmount() * arenaValue);
					GoldCost goldCost = arenaBuildingComplete.GetGoldCost();
					if (goldCost.amount > arenaBaseGoldAmount * 1.1f) {
						// This Arena is expensive
						happiness.AddEvent(Happiness.EventType.BuildingExpensive, e.baseBuildingComplete);
					}
					if (goldCost.amount < arenaBaseGoldAmount * 0.9f) {
						// This Arena is very cheap
						happiness.AddEvent(Happiness.EventType.BuildingGreatValue, e.baseBuildingComplete);
					}
				}
			}

			private void Guest_OnEnteredQueue(object sender, BaseBuildingCompleteEventArgs e) {
				// Guest entered queue
			}

			/// <summary>
			/// Maps an unsolved need to its CantFind event with a cooldown of 500. Any type without
			/// its own case, Energy among them, goes through default to the hunger event.
			/// </summary>
			public void GuestCannotFindBuildingToSolveNeed(Need.Type needType) {
				switch (needType) {
					default:
					case Need.Type.Hunger: TryAddHappinessEventWithCooldown(Happiness.EventType.CantFindPlaceHunger, 500); break;
					case Need.Type.Thirst: TryAddHappinessEventWithCooldown(Happiness.EventType.CantFindPlaceThirst, 500); break;
					case Need.Type.Bladder: TryAddHappinessEventWithCooldown(Happiness.EventType.CantFindPlaceBladder, 500); break;
					case Need.Type.Excitement: TryAddHappinessEventWithCooldown(Happiness.EventType.CantFindPlaceBoredom, 500); break;
				}
			}

			/// <summary>
			/// Polled checks. On each needsCooldown trigger the cooldowns are counted down first,
			/// so an event whose countdown just reached 0 can fire in the same pass; on each
			/// parkTestCooldown trigger the park checks run.
			/// </summary>
			public void Update(float deltaTime) {
				if (needsCooldown.TryUpdateAutoReset(deltaTime)) {
					// Cooldowns only move on this trigger, so cooldown values count needsCooldown
					// triggers, not frames or time ticks.
					ReduceHappinessEventCooldownTicks();
					// Needs
					if (guest.needs.hungerNeed.amount <= 10) {
						// For each need, 10 or below gives the very-low event and 11 to 30 the low
						// one; the else-if keeps them exclusive, so a need at 5 never also adds
						// the low event.
						TryAddHappinessEventWithCooldown(Happiness.EventType.VeryLowHunger, 200);
					} else if (guest.needs.hungerNeed.amount <= 30) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.LowHunger, 200);
					}
					
					if (guest.needs.thirstNeed.amount <= 10) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.VeryLowThirst, 200);
					} else if (guest.needs.thirstNeed.amount <= 30) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.LowThirst, 200);
					}
					
					if (guest.needs.bladderNeed.amount <= 10) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.VeryLowBladder, 200);
					} else if (guest.needs.bladderNeed.amount <= 30) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.LowBladder, 200);
					}
					
					if (guest.needs.excitementNeed.amount <= 10) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.VeryLowExcitement, 200);
					} else if (guest.needs.excitementNeed.amount <= 30) {
						TryAddHappinessEventWithCooldown(Happiness.EventType.LowExcitement, 200);
					}

					// Independent of the low-excitement check above, so excitement at 30 or below
					// can add both that event and GettingTired, the latter at most once per 2000
					// triggers.
					if (guest.needs.excitementNeed.amount <= 30) {
						// Getting tired
						TryAddHappinessEventWithCooldown(Happiness.EventType.GettingTired, 2000);
					}
				}

				// Park checks. The first block only runs while the guest is not queuing and stands
				// on a park building position.
				if (parkTestCooldown.TryUpdateAutoReset(deltaTime)) {
					// Park related tests
					if (!guest.waitingQueueHandler.IsInWaitingQueue() &&
						Park.buildingManager.IsParkBuildingPosition(guest.GetPosition())) {
						// Only in park area and outside buildings

						// Area is nice
						if (!isLeaving) {
							// Sampled at the guest's own position: 0.25 or below adds
							// ParkAreaBland, 0.75 or above ParkAreaPleasant; skipped entirely once
							// the guest is leaving.
							float environmentValueNormalized = Park.parkEnvironment.GetEnvironmentValueNormalized(guest.GetPosition());
							if (environmentValueNormalized <= .25f) {
								// Area is bland
								TryAddHappinessEventWithCooldown(Happiness.EventType.ParkAreaBland, 400);
							}
							if (environmentValueNormalized >= .75f) {
								// Area is pleasant
								TryAddHappinessEventWithCooldown(Happiness.EventType.ParkAreaPleasant, 400);
							}
						}

						// Very happy and inside park area
						if (happiness.GetAmountNormalized() >= .60f && MyUtils.TestChance(10, 100)) {
							// Test cool workers
							TryAddHappinessEventWithCooldown(Happiness.EventType.WorkersReallyFriendly, 2000);
						}

						// Test Waiting Queues
						if (MyUtils.TestChance(10, 100)) {
							// Scans every building; each one with an average wait of 400 or more
							// tries WaitingQueueLooksTooLong. The cooldown is per event type, not
							// per building, so within one pass only the first such building in
							// list order fires and the rest find the countdown already reset to
							// 500.
							foreach (BaseBuildingComplete baseBuildingComplete in Park.buildingsHandler.GetFullBuildingCompleteList()) {
								float waitingQueueAverageWaitTime = baseBuildingComplete.GetWaitingQueueAverageWaitTime();
								if (waitingQueueAverageWaitTime >= 400f) {
									// Looks like it has too long people to enter the building
									TryAddHappinessEventWithCooldown(Happiness.EventType.WaitingQueueLooksTooLong, baseBuildingComplete, 500);
								}
							}
						}

						// Buildings
						if (MyUtils.TestChance(10, 100)) {
							// Same pattern for prices: an arena whose gold cost is above the
							// tooExpensive limit (130% of its expected price) adds
							// BuildingTooExpensive, at most one arena per pass.
							foreach (BaseBuildingComplete baseBuildingComplete in Park.buildingsHandler.GetFullBuildingCompleteList()) {
								if (baseBuildingComplete.IsArena()) {
									// Is Arena
									Arena.BuildingComplete arenaBuildingComplete = baseBuildingComplete as Arena.BuildingComplete;

									guest.CalculateArenaValue(arenaBuildingComplete, out float arenaGreatValue, out float arenaExpensive, out float arenaTooExpensive);
									GoldCost arenaGoldCost = arenaBuildingComplete.GetGoldCost();
									if (arenaGoldCost.amount > arenaTooExpensive) {
										// Arena too expensive
										TryAddHappinessEventWithCooldown(Happiness.EventType.BuildingTooExpensive, baseBuildingComplete, 500);
									}

								}
							}
						}

					}

					// Test General Enjoyment
					if (happiness.GetAmountNormalized() >= .85f) {
						// Loving the park
						TryAddHappinessEventWithCooldown(Happiness.EventType.ParkEnjoying, 2000);
					}
					// ParkEnjoying at 0.85 or above and ParkHating at 0.2 or below, each limited
					// to once per 2000 triggers.
					if (happiness.GetAmountNormalized() <= .20f) {
						// Hating the park
						TryAddHappinessEventWithCooldown(Happiness.EventType.ParkHating, 2000);
					}

					// 5-in-100 chance per pass; rating tiers at 0.9, 0.75 and 0.5 pick one of
					// three events, each with a 10000 cooldown, and ratings under 0.5 add nothing.
					if (MyUtils.TestChance(5, 100)) {
						// Park level development
						if (Park.parkRating.GetRatingNormalized() >= .90f) {
							// Excellent Park
							TryAddHappinessEventWithCooldown(Happiness.EventType.ParkExcellentRating, 10000);
						} else if (Park.parkRating.GetRatingNormalized() >= .75f) {
							// Great Park
							TryAddHappinessEventWithCooldown(Happiness.EventType.ParkGreatRating, 10000);
						} else if (Park.parkRating.GetRatingNormalized() >= .50f) {
							// Good Park
							TryAddHappinessEventWithCooldown(Happiness.EventType.ParkGoodRating, 10000);
						} else {
							// Terrible Park
						}
					}

					Preferences preferences = guest.preferences;
					// 10-in-100 chance per pass to compare the park's buildings against the
					// guest's preferences.
					if (MyUtils.TestChance(10, 100)) {

						// NoBuildingsFavoriteWeapon when no building offers the preferred weapon
						// family, ManyBuildingsFavoriteWeapon when more than four do, and
						// NoArenaPerfectPreferences when GetPerfectArena finds none.
						if (!Park.buildingsHandler.HasBuildingCompleteWith(preferences.weaponType)) {
							TryAddHappinessEventWithCooldown(Happiness.EventType.NoBuildingsFavoriteWeapon, 1000);
						}
						if (Park.buildingsHandler.GetBuildingCompleteCountWith(preferences.weaponType) > 4) {
							TryAddHappinessEventWithCooldown(Happiness.EventType.ManyBuildingsFavoriteWeapon, 1000);
						}
						if (Park.buildingsHandler.GetPerfectArena(preferences) == null) {
							TryAddHappinessEventWithCooldown(Happiness.EventType.NoArenaPerfectPreferences, 1000);
						}
					}
					// Arenas
					if (MyUtils.TestChance(5, 100)) {
						// Layout and size are checked only when the guest has a preference for
						// them; game mode is always checked. Each hit names the first matching
						// arena found.
						Arena.BuildingComplete arenaBuildingCompleteWithMatch;
						if (preferences.arenaLayout != Arena.ArenaLayout.None) {
							arenaBuildingCompleteWithMatch = Park.buildingsHandler.GetFirstArena(preferences.arenaLayout);
							if (arenaBuildingCompleteWithMatch != null) {
								TryAddHappinessEventWithCooldown(Happiness.EventType.ArenaPerfectLayout, arenaBuildingCompleteWithMatch, 1000);
							}
						}

						if (preferences.arenaSize != Arena.ArenaSize.None) {
							arenaBuildingCompleteWithMatch = Park.buildingsHandler.GetFirstArena(preferences.arenaSize);
							if (arenaBuildingCompleteWithMatch != null) {
								TryAddHappinessEventWithCooldown(Happiness.EventType.ArenaPerfectSize, arenaBuildingCompleteWithMatch, 1000);
							}
						}

						arenaBuildingCompleteWithMatch = Park.buildingsHandler.GetFirstArena(preferences.gameModeType);
						if (arenaBuildingCompleteWithMatch != null) {
							TryAddHappinessEventWithCooldown(Happiness.EventType.ArenaPerfectGameMode, arenaBuildingCompleteWithMatch, 1000);
						}
					}

				}

			}

			/// <summary>
			/// Both variants run the same Update, so this logic behaves the same whichever one the
			/// host calls.
			/// </summary>
			public void UpdateAsSuperLogicActive(float deltaTime) {
				Update(deltaTime);
			}

			public void UpdateAsSuperLogicInactive(float deltaTime) {
				Update(deltaTime);
			}

			/// <summary>
			/// No floor: entries keep falling below zero while unused, and any value of 0 or less
			/// counts as ready.
			/// </summary>
			private void ReduceHappinessEventCooldownTicks() {
				// Reduce happiness event cooldown ticks
				for (int i = 0; i < happinessEventTickCooldownArray.Length; i++) {
					happinessEventTickCooldownArray[i]--;
				}
			}

			void TryAddHappinessEventWithCooldown(Happiness.EventType happinessEvent) {
				TryAddHappinessEventWithCooldown(happinessEvent, 200);
			}

			/// <summary>
			/// Adds the event only when its countdown has run out, then restarts the countdown; an
			/// event blocked here is dropped, not queued for later.
			/// </summary>
			void TryAddHappinessEventWithCooldown(Happiness.EventType happinessEvent, int cooldown) {
				if (happinessEventTickCooldownArray[(int)happinessEvent] <= 0) {
					happiness.AddEvent(happinessEvent);
					happinessEventTickCooldownArray[(int)happinessEvent] = cooldown;
				}
			}

			/// <summary>
			/// Same as above, but the event carries the building so the log can name it.
			/// </summary>
			void TryAddHappinessEventWithCooldown(Happiness.EventType happinessEvent, BaseBuildingComplete baseBuildingComplete, int cooldown) {
				if (happinessEventTickCooldownArray[(int)happinessEvent] <= 0) {
					happiness.AddEvent(happinessEvent, baseBuildingComplete);
					happinessEventTickCooldownArray[(int)happinessEvent] = cooldown;
				}
			}

			/// <summary>
			/// Adds exactly one closing event, since the three ranges cover every value once: 0.8
			/// or above LeavingHappy, 0.2 or below LeavingUnhappy, otherwise TooTiredGoingHome.
			/// These skip the cooldown array.
			/// </summary>
			public void GoingToLeavePark() {
				isLeaving = true;
				if (happiness.GetAmountNormalized() >= .80f) {
					// Happy
					happiness.AddEvent(Happiness.EventType.LeavingHappy);
				} 
				if (happiness.GetAmountNormalized() <= .20f) {
					// Unhappy
					happiness.AddEvent(Happiness.EventType.LeavingUnhappy);
				}

				if (happiness.GetAmountNormalized() > .20f && happiness.GetAmountNormalized() < .80f) {
					// Normal and going home
					happiness.AddEvent(Happiness.EventType.TooTiredGoingHome);
				}
			}


			/// <summary>
			/// Only the cooldown countdowns are saved for this logic; isLeaving and the two
			/// cooldown timers are not.
			/// </summary>
			[System.Serializable]
			private struct SaveObject {
				public int[] happinessEventTickCooldownArray;
			}

			private SaveObject GetSaveObject() {
				return new SaveObject {
					happinessEventTickCooldownArray = happinessEventTickCooldownArray,
				};
			}

			public string Save() {
				SaveObject saveObject = GetSaveObject();

				return JsonUtility.ToJson(saveObject);
			}

			/// <summary>
			/// Restores the countdowns. A null or empty string becomes "{}" and a missing array
			/// becomes empty, so those cases keep the random start values. A saved array longer
			/// than the current one replaces it whole; otherwise saved values overwrite the front
			/// and the rest keep their start values. Example: 50 saved values against 55 entries
			/// leave the last 5 at their random start.
			/// </summary>
			public void Load(string saveJson) {
				if (string.IsNullOrEmpty(saveJson)) saveJson = "{}";
				SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

				if (saveObject.happinessEventTickCooldownArray == null) saveObject.happinessEventTickCooldownArray = new int[0];

				if (saveObject.happinessEventTickCooldownArray.Length > happinessEventTickCooldownArray.Length) {
					happinessEventTickCooldownArray = saveObject.happinessEventTickCooldownArray;
				} else {
					for (int i = 0; i < saveObject.happinessEventTickCooldownArray.Length; i++) {
						happinessEventTickCooldownArray[i] = saveObject.happinessEventTickCooldownArray[i];
					}
				}
			}

		}

		/*
		 * Handle Guest Needs
		 * */
		public class V_ObjectLogic_GuestNeeds : V_IObjectActiveLogic {
			/// <summary>
			/// Lowers the guest's five needs over time, each on its own auto-reset cooldown. The
			/// needs are read through the shared Needs object, so values loaded into it later are
			/// seen here.
			/// </summary>
			private V_Object parentObject;
			private Guest guest;
			private Needs needs;

			/// <summary>
			/// Hunger, thirst, bladder and excitement use 4f; energy uses 9f.
			/// </summary>
			private V_ICooldown hungerCooldown;
			private V_ICooldown thirstCooldown;
			private V_ICooldown bladderCooldown;
			private V_ICooldown excitementCooldown;
			private V_ICooldown energyCooldown;

			public V_ObjectLogic_GuestNeeds(V_Object parentObject, Guest guest, Needs needs) {
				this.parentObject = parentObject;
				this.guest = guest;
				this.needs = needs;

				hungerCooldown = new V_ICooldown_Class(4f, true);
				thirstCooldown = new V_ICooldown_Class(4f, true);
				bladderCooldown = new V_ICooldown_Class(4f, true);
				excitementCooldown = new V_ICooldown_Class(4f, true);
				energyCooldown = new V_ICooldown_Class(9f, true);

				// Registers GetDebugText as the inspector text provider for this guest's object.
				V_GuestInspectorText_Static.SetGuestInspectorText(parentObject, GetDebugText);

				guest.OnLeftBuilding += Guest_OnLeftBuilding;

			}

			public V_Object GetParentObject() {
				return parentObject;
			}

			private void Guest_OnLeftBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				Park.BuildingsHandler.BuildingType leftBuildingType = e.baseBuildingComplete.GetBuildingType();
			}

			/// <summary>
			/// Builds the inspector text from the current happiness and need amounts; the single
			/// letters are only row labels.
			/// </summary>
			private string GetDebugText() {
				return "<b>Guest</b>" + "\n" +
					" --- " + guest.happiness.amount + " --- " + "\n" +
					"H: " + needs.hungerNeed.amount + "\n" +
					"T: " + needs.thirstNeed.amount + "\n" +
					"B: " + needs.bladderNeed.amount + "\n" +
					"X: " + needs.excitementNeed.amount + "\n" +
					"E: " + needs.energyNeed.amount;
			}

			/// <summary>
			/// While the guest is in a queue, the four basic needs receive 30% of deltaTime, so
			/// with a 4f cooldown a point is lost about every 13.3 units instead of every 4. Energy
			/// always uses the full deltaTime.
			/// </summary>
			public void Update(float deltaTime) {
				float floatDeltaTime = deltaTime;
				if (guest.waitingQueueHandler.IsInWaitingQueue()) {
					floatDeltaTime *= .3f;
				}

				if (hungerCooldown.TryUpdateAutoReset(floatDeltaTime)) {
					// RemoveAmount defaults to one point and floors at 0.
					needs.hungerNeed.RemoveAmount();
				}
				if (thirstCooldown.TryUpdateAutoReset(floatDeltaTime)) {
					needs.thirstNeed.RemoveAmount();
				}
				if (bladderCooldown.TryUpdateAutoReset(floatDeltaTime)) {
					needs.bladderNeed.RemoveAmount();
				}
				if (excitementCooldown.TryUpdateAutoReset(floatDeltaTime)) {
					needs.excitementNeed.RemoveAmount();
				}
				if (energyCooldown.TryUpdateAutoReset(deltaTime)) {
					needs.energyNeed.RemoveAmount();
				}
			}

			public void UpdateAsSuperLogicActive(float deltaTime) {
				Update(deltaTime);
			}

			public void UpdateAsSuperLogicInactive(float deltaTime) {
				Update(deltaTime);
			}

		}

		/// <summary>
		/// Holds the guest's five Need values. Create builds a full set, Save and Load round-trip
		/// it, and GetNeedPriorityList orders the needs the guest should act on.
		/// </summary>
		public class Needs {
			Guest guest;

			public Need hungerNeed;
			public Need thirstNeed;
			public Need bladderNeed;
			public Need excitementNeed;
			public Need energyNeed;

			/// <summary>
			/// Need is [Serializable], so JsonUtility can nest the five values directly in this
			/// struct.
			/// </summary>
			[System.Serializable]
			private struct SaveObject {
				public Need hungerNeed;
				public Need thirstNeed;
				public Need bladderNeed;
				public Need excitementNeed;
				public Need energyNeed;
			}

			private SaveObject GetSaveObject() {
				return new SaveObject {
					hungerNeed = hungerNeed,
					thirstNeed = thirstNeed,
					bladderNeed = bladderNeed,
					excitementNeed = excitementNeed,
					energyNeed = energyNeed,
				};
			}

			public string Save() {
				SaveObject saveObject = GetSaveObject();

				return JsonUtility.ToJson(saveObject);
			}

			/// <summary>
			/// Replaces the five Need objects with the deserialized ones; components hold this
			/// Needs object rather than the Need objects, so they see the new values.
			/// </summary>
			public void Load(string saveJson) {
				SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

				hungerNeed = saveObject.hungerNeed;
				thirstNeed = saveObject.thirstNeed;
				bladderNeed = saveObject.bladderNeed;
				excitementNeed = saveObject.excitementNeed;
				energyNeed = saveObject.energyNeed;
			}

			/// <summary>
			/// Starting amounts are stored as given; the Need constructor does not clamp them.
			/// </summary>
			public static Needs Create(Guest guest, int hungerAmount, int thirstAmount, int bladderAmount, int excitementAmount, int energyAmount) {
				return new Needs {
					guest = guest,
					hungerNeed = new Need(Need.Type.Hunger, hungerAmount),
					thirstNeed = new Need(Need.Type.Thirst, thirstAmount),
					bladderNeed = new Need(Need.Type.Bladder, bladderAmount),
					excitementNeed = new Need(Need.Type.Excitement, excitementAmount),
					energyNeed = new Need(Need.Type.Energy, energyAmount),
				};
			}


			/// <summary>
			/// Orders needs for the guest to act on. Hunger, thirst and bladder at 70 or more are
			/// dropped, the rest are sorted lowest first, and excitement goes in front if nothing
			/// remains or the lowest is above 60, otherwise at the end. Energy is never included.
			/// Example: hunger 50, thirst 75, bladder 20 gives bladder, hunger, excitement; hunger
			/// 65, thirst 69, bladder 80 gives excitement, hunger, thirst.
			/// </summary>
			public List<Need> GetNeedPriorityList() {
				List<Need> needPriorityList = new List<Need> {
					hungerNeed, thirstNeed, bladderNeed
				};

				// Check which needs should be removed
				for (int i = 0; i < needPriorityList.Count; i++) {
					if (needPriorityList[i].amount >= 70) {
						// Need it's full, remove from priority list
						needPriorityList.RemoveAt(i);
						// Removal shifts the next element into slot i, so stepping back one keeps
						// it from being skipped.
						i--;
					}
				}

				// Sort Needs by amount
				for (int i = 0; i < needPriorityList.Count; i++) {
					// Exchange sort: after each outer pass the smallest remaining amount sits at
					// position i.
					for (int j = i + 1; j < needPriorityList.Count; j++) {
						if (needPriorityList[j].amount < needPriorityList[i].amount) {
							// This need is lower, swap
							Need tmpNeed = needPriorityList[i];
							needPriorityList[i] = needPriorityList[j];
							needPriorityList[j] = tmpNeed;
						}
					}
				}

				// Sort this needs with specific priorities
				if (needPriorityList.Count == 0 || needPriorityList[0].amount > 60) {
					// No need active, or lowest need active is not that low
					needPriorityList.Insert(0, excitementNeed);
				} else {
					// Excitement is always in the returned list, so the result is never empty.
					needPriorityList.Add(excitementNeed);
				}
				return needPriorityList;
			}

		}

		/// <summary>
		/// A guest's happiness from 0 to AMOUNT_MAX. AddEvent records each event type, shifts the
		/// amount by that event's value from the TypeInfo table and raises OnHappinessEvent.
		/// </summary>
		public class Happiness {
			public const int AMOUNT_MAX = 100;

			/// <summary>
			/// Every EventType value; its length sizes the per-event cooldown array.
			/// </summary>
			public static EventType[] EventTypeArr = System.Enum.GetValues(typeof(EventType)) as EventType[];

			private Guest guest;
			/// <summary>
			/// Kept within 0 to 100 by AddAmount and RemoveAmount; Load writes it without clamping.
			/// </summary>
			public int amount;

			/// <summary>
			/// Every event type added, in order; it is not saved.
			/// </summary>
			public List<EventType> eventTypeList;

			public event EventHandler<HappinessEventArgs> OnHappinessEvent;

			public Happiness(Guest guest, int amount) {
				this.guest = guest;
				this.amount = amount;

				eventTypeList = new List<EventType>();
			}

			/// <summary>
			/// Picks the icon from the sign of the event's happiness amount: above 0 happy, 0
			/// neutral, below 0 angry.
			/// </summary>
			public static Sprite GetIcon(EventType eventType) {
				if (IsHappinessEventPositive(eventType)) {
					return Assets.i.chatBubbleAssets.happinessHappyIcon;
				} else if (IsHappinessEventNeutral(eventType)) {
					return Assets.i.chatBubbleAssets.happinessNeutralIcon;
				} else {
					return Assets.i.chatBubbleAssets.happinessAngryIcon;
				}
			}

			public static bool IsHappinessEventPositive(EventType eventType) {
				return GetHappinessAmount(eventType) > 0;
			}

			public static bool IsHappinessEventNeutral(EventType eventType) {
				return GetHappinessAmount(eventType) == 0;
			}

			/// <summary>
			/// Reads the TypeInfo table; every EventType member has an entry, and a new member
			/// needs one too or this lookup throws.
			/// </summary>
			public static int GetHappinessAmount(EventType eventType) {
				return TypeInfo.GetTypeInfo(eventType).GetHappinessAmount();
			}

			public static string GetText(EventType eventType, params string[] stringArr) {
				return BRT_Localization.GetString(TypeInfo.GetTypeInfo(eventType).GetLocalizationKey(), stringArr);
			}

			/// <summary>
			/// Null for events with no default name key.
			/// </summary>
			public static BRT_Localization.Key? GetDefaultNameLocalizationKey(EventType eventType) {
				return TypeInfo.GetTypeInfo(eventType).GetDefaultNameLocalizationKey();
			}

			/// <summary>
			/// Returns the isParkThought flag from the table; the TypeInfo constructor defaults it
			/// to false.
			/// </summary>
			public static bool IsParkThought(EventType eventType) {
				return TypeInfo.GetTypeInfo(eventType).IsParkThought();
			}

			/// <summary>
			/// Only the amount is saved; eventTypeList starts empty after Load.
			/// </summary>
			[System.Serializable]
			private struct SaveObject {
				public int amount;
			}

			private SaveObject GetSaveObject() {
				return new SaveObject {
					amount = amount,
				};
			}

			public string Save() {
				SaveObject saveObject = GetSaveObject();

				return JsonUtility.ToJson(saveObject);
			}

			public void Load(string saveJson) {
				SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

				amount = saveObject.amount;
			}

			public void AddEvent(EventType eventType) {
				AddEvent(new HappinessEventArgs(eventType));
			}

			public void AddEvent(EventType eventType, BaseBuildingComplete baseBuildingComplete) {
				AddEvent(new BuildingCompleteHappinessEventArgs(eventType, baseBuildingComplete));
			}

			public void AddEvent(EventType eventType, Park.Item parkItem) {
				AddEvent(new ParkItemHappinessEventArgs(eventType, parkItem));
			}

			/// <summary>
			/// Records the event, applies its amount, then notifies; listeners therefore see the
			/// amount already changed.
			/// </summary>
			public void AddEvent(HappinessEventArgs happinessEventArgs) {
				eventTypeList.Add(happinessEventArgs.eventType);
				AddAmount(GetHappinessAmount(happinessEventArgs.eventType));

				// Call Event
				if (OnHappinessEvent != null) OnHappinessEvent(this, happinessEventArgs);
			}

			/// <summary>
			/// Example: 73 gives 0.73.
			/// </summary>
			public float GetAmountNormalized() {
				return amount * 1f / AMOUNT_MAX;
			}

			/// <summary>
			/// Clamps to 0 to 100: 98 plus 4 ends at 100, and 2 plus -5 ends at 0.
			/// </summary>
			public void AddAmount(int addAmount) {
				amount += addAmount;
				if (amount > AMOUNT_MAX) {
					amount = AMOUNT_MAX;
				}
				if (amount < 0) {
					amount = 0;
				}
			}

			public void RemoveAmount(int removeAmount) {
				amount -= removeAmount;
				if (amount < 0) {
					amount = 0;
				}
			}

			/// <summary>
			/// Base event argument; the two subclasses add the building or item involved, and
			/// GuestLog checks the runtime type to choose the kind of entry it writes.
			/// </summary>
			public class HappinessEventArgs : EventArgs {
				public EventType eventType;
				public HappinessEventArgs(EventType eventType) {
					this.eventType = eventType;
				}
			}

			public class BuildingCompleteHappinessEventArgs : HappinessEventArgs {
				public BaseBuildingComplete baseBuildingComplete;
				public BuildingCompleteHappinessEventArgs(EventType eventType, BaseBuildingComplete baseBuildingComplete) : base(eventType) {
					this.baseBuildingComplete = baseBuildingComplete;
				}
			}

			public class ParkItemHappinessEventArgs : HappinessEventArgs {
				public Park.Item parkItem;
				public ParkItemHappinessEventArgs(EventType eventType, Park.Item parkItem) : base(eventType) {
					this.parkItem = parkItem;
				}
			}

			/// <summary>
			/// Member order defines the int index into the cooldown array and into saved cooldown
			/// arrays, so inserting or reordering members changes which saved countdown belongs to
			/// which event.
			/// </summary>
			public enum EventType {
				LowHunger,
				LowThirst,
				LowExcitement,
				LowBladder,
				VeryLowHunger,
				VeryLowThirst,
				VeryLowExcitement,
				VeryLowBladder,

				WaitingQueueTooLong,
				WaitingQueueWayTooLong,
				WaitingQueueQuick,
				WaitingQueueLooksTooLong,

				ParkAreaDirty,
				ParkAreaVeryDirty,
				ParkAreaClean,
				ParkAreaBland,
				ParkAreaPleasant,

				ItemExcellentDurability,
				ItemBadDurability,
				ItemTerribleDurability,
				ItemHighQuality,

				CantFindPlaceHunger,
				CantFindPlaceThirst,
				CantFindPlaceBladder,
				CantFindPlaceBoredom,

				BuildingExcellent,
				BuildingGood,
				BuildingBad,
				BuildingHorrible,
				BuildingGreatValue,
				BuildingExpensive,
				BuildingTooExpensive,

				ParkEnjoying,
				ParkHating,

				BuildingBland,
				BuildingAppealing,

				ArenaPerfectPreferences,
				NoArenaPerfectPreferences,

				ManyBuildingsFavoriteWeapon,
				NoBuildingsFavoriteWeapon,

				ArenaLayoutTooOpen,
				ArenaLayoutTooClosed,

				ArenaPerfectLayout,
				ArenaPerfectSize,
				ArenaPerfectGameMode,

				// Leaving Park
				LeavingHappy,
				LeavingUnhappy,
				TooTiredGoingHome,
				GettingTired,

				LowCash,
				ZeroCash,
				BuildingCantAfford,
				ParkAreaTooCrowded,
				WorkersReallyFriendly,

				ParkGoodRating,
				ParkGreatRating,
				ParkExcellentRating,

				EntryParkKnown,
				EntryParkFamous,

				BuildingLoveItems,
				BuildingHasWayTooManyItems,
				BuildingShouldHaveMoreItems,

				LoveThisWeapon,
			}

			/// <summary>
			/// One row of per-event data: happiness amount, text key, whether it counts as a park
			/// thought, and an optional default name key. GetTypeInfo reads the static table.
			/// </summary>
			private class TypeInfo {

				// --------------------------
				// Static Region Starts HERE
				static readonly Dictionary<EventType, TypeInfo> typeInfoDic = new Dictionary<EventType, TypeInfo> {
					{ EventType.LowHunger, new TypeInfo(-1 , BRT_Localization.Key.T_LowHunger, true) },
					{ EventType.LowThirst, new TypeInfo(-1 , BRT_Localization.Key.T_LowThirst, true) },
					{ EventType.LowExcitement, new TypeInfo(-1 , BRT_Localization.Key.T_LowExcitement, true) },
					{ EventType.LowBladder, new TypeInfo(-1 , BRT_Localization.Key.T_LowBladder, true) },

					{ EventType.VeryLowHunger , new TypeInfo(-4 , BRT_Localization.Key.T_VeryLowHunger, true)},
					{ EventType.VeryLowThirst , new TypeInfo(-4 , BRT_Localization.Key.T_VeryLowThirst, true)},
					{ EventType.VeryLowExcitement, new TypeInfo(-3 , BRT_Localization.Key.T_VeryLowExcitement, true) },
					{ EventType.VeryLowBladder , new TypeInfo(-4 , BRT_Localization.Key.T_VeryLowBladder, true)},

					{ EventType.WaitingQueueTooLong , new TypeInfo(-2 , BRT_Localization.Key.T_WaitingQueueTooLong, false, BRT_Localization.Key.Building)},
					{ EventType.WaitingQueueWayTooLong , new TypeInfo(-4 , BRT_Localization.Key.T_WaitingQueueWayTooLong, false, BRT_Localization.Key.Building)},
					{ EventType.WaitingQueueQuick , new TypeInfo(1 , BRT_Localization.Key.T_WaitingQueueQuick, false, BRT_Localization.Key.Building)},
					{ EventType.WaitingQueueLooksTooLong , new TypeInfo(-1 , BRT_Localization.Key.T_WaitingQueueLooksTooLong, false, BRT_Localization.Key.Building)},

					{ EventType.ParkAreaDirty , new TypeInfo(-2 , BRT_Localization.Key.T_ParkAreaDirty, true)},
					{ EventType.ParkAreaVeryDirty , new TypeInfo(-5 , BRT_Localization.Key.T_ParkAreaVeryDirty, true)},
					{ EventType.ParkAreaClean , new TypeInfo(1 , BRT_Localization.Key.T_ParkAreaClean, true)},
					{ EventType.ParkAreaBland , new TypeInfo(-1 , BRT_Localization.Key.T_ParkAreaBland, true)},
					{ EventType.ParkAreaPleasant , new TypeInfo(1 , BRT_Localization.Key.T_ParkAreaPleasant, true)},

					{ EventType.ItemExcellentDurability , new TypeInfo(1 , BRT_Localization.Key.T_ItemExcellentDurability, false, BRT_Localization.Key.Weapon)},
					{ EventType.ItemBadDurability , new TypeInfo(-2 , BRT_Localization.Key.T_ItemBadDurability, false, BRT_Localization.Key.Weapon)},
					{ EventType.ItemTerribleDurability , new TypeInfo(-5 , BRT_Localization.Key.T_ItemTerribleDurability, false, BRT_Localization.Key.Weapon)},
					{ EventType.ItemHighQuality , new TypeInfo(1 , BRT_Localization.Key.T_ItemHighQuality, false, BRT_Localization.Key.Weapon)},

					{ EventType.CantFindPlaceHunger , new TypeInfo(-2 , BRT_Localization.Key.T_CantFindPlaceHunger, true)},
					{ EventType.CantFindPlaceThirst , new TypeInfo(-2 , BRT_Localization.Key.T_CantFindPlaceThirst, true)},
					{ EventType.CantFindPlaceBladder , new TypeInfo(-2 , BRT_Localization.Key.T_CantFindPlaceBladder, true)},
					{ EventType.CantFindPlaceBoredom , new TypeInfo(-2 , BRT_Localization.Key.T_CantFindPlaceBoredom, true)},

					{ EventType.BuildingExcellent, new TypeInfo(2 , BRT_Localization.Key.T_BuildingExcellent, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingGood , new TypeInfo(1 , BRT_Localization.Key.T_BuildingGood, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingBad , new TypeInfo(-2 , BRT_Localization.Key.T_BuildingBad, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingHorrible , new TypeInfo(-5 , BRT_Localization.Key.T_BuildingHorrible, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingGreatValue , new TypeInfo(2 , BRT_Localization.Key.T_BuildingGreatValue, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingExpensive , new TypeInfo(-2 , BRT_Localization.Key.T_BuildingExpensive, false, BRT_Localization.Key.Building)},
					{ EventType.BuildingTooExpensive , new TypeInfo(-1 , BRT_Localization.Key.T_BuildingTooExpensive, false, BRT_Localization.Key.Building)},

					{ EventType.ParkEnjoying, new TypeInfo(1, BRT_Localization.Key.T_ParkEnjoying, true) },
					{ EventType.ParkHating, new TypeInfo(-1, BRT_Localization.Key.T_ParkHating, true) },

					{ EventType.BuildingBland, new TypeInfo(-2, BRT_Localization.Key.T_BuildingBland, false, BRT_Localization.Key.Building) },
					{ EventType.BuildingAppealing, new TypeInfo(1, BRT_Localization.Key.T_BuildingAppealing, false, BRT_Localization.Key.Building) },

					{ EventType.ArenaPerfectPreferences, new TypeInfo(3, BRT_Localization.Key.T_ArenaPerfectPreferences) },
					{ EventType.NoArenaPerfectPreferences, new TypeInfo(-1, BRT_Localization.Key.T_NoArenaPerfectPreferences, true) },
					{ EventType.ManyBuildingsFavoriteWeapon, new TypeInfo(2, BRT_Localization.Key.T_ManyBuildingsFavoriteWeapon, true) },
					{ EventType.NoBuildingsFavoriteWeapon, new TypeInfo(-2, BRT_Localization.Key.T_NoBuildingsFavoriteWeapon, true) },

					{ EventType.ArenaLayoutTooOpen, new TypeInfo(-1, BRT_Localization.Key.T_ArenaLayoutTooOpen, false, BRT_Localization.Key.Building) },
					{ EventType.ArenaLayoutTooClosed, new TypeInfo(-1, BRT_Localization.Key.T_ArenaLayoutTooClosed, false, BRT_Localization.Key.Building) },

					{ EventType.ArenaPerfectLayout, new TypeInfo(1, BRT_Localization.Key.T_ArenaPerfectLayout, false, BRT_Localization.Key.Building) },
					{ EventType.ArenaPerfectSize, new TypeInfo(1, BRT_Localization.Key.T_ArenaPerfectSize, false, BRT_Localization.Key.Building) },
					{ EventType.ArenaPerfectGameMode, new TypeInfo(1, BRT_Localization.Key.T_ArenaPerfectGameMode, false, BRT_Localization.Key.Building) },

					{ EventType.LeavingHappy, new TypeInfo(3, BRT_Localization.Key.T_LeavingHappy, true) },
					{ EventType.LeavingUnhappy, new TypeInfo(-3, BRT_Localization.Key.T_LeavingUnhappy, true)},
					{ EventType.TooTiredGoingHome, new TypeInfo(0, BRT_Localization.Key.T_TooTiredGoingHome, true) },
					{ EventType.GettingTired, new TypeInfo(0, BRT_Localization.Key.T_GettingTired, true) },

					{ EventType.LowCash, new TypeInfo(0, BRT_Localization.Key.T_LowCash, true) },
					{ EventType.ZeroCash, new TypeInfo(-1, BRT_Localization.Key.T_ZeroCash, true) },
					{ EventType.BuildingCantAfford, new TypeInfo(-2, BRT_Localization.Key.T_BuildingCantAfford, false, BRT_Localization.Key.Building) },
					{ EventType.ParkAreaTooCrowded, new TypeInfo(-1, BRT_Localization.Key.T_ParkAreaTooCrowded, true) },

					{ EventType.WorkersReallyFriendly, new TypeInfo(1, BRT_Localization.Key.T_WorkersReallyFriendly, true) },

					{ EventType.ParkGoodRating, new TypeInfo(2, BRT_Localization.Key.T_ParkGoodRating, true) },
					{ EventType.ParkGreatRating, new TypeInfo(3, BRT_Localization.Key.T_ParkGreatRating, true) },
					{ EventType.ParkExcellentRating, new TypeInfo(4, BRT_Localization.Key.T_ParkExcellentRating, true) },

					{ EventType.EntryParkKnown, new TypeInfo(2, BRT_Localization.Key.T_EntryParkKnown, true) },
					{ EventType.EntryParkFamous, new TypeInfo(4, BRT_Localization.Key.T_EntryParkFamous, true) },

					{ EventType.BuildingLoveItems, new TypeInfo(1, BRT_Localization.Key.T_BuildingLoveItems, true, BRT_Localization.Key.Building) },
					{ EventType.BuildingHasWayTooManyItems, new TypeInfo(-1, BRT_Localization.Key.T_BuildingHasWayTooManyItems, true, BRT_Localization.Key.Building) },
					{ EventType.BuildingShouldHaveMoreItems, new TypeInfo(-2, BRT_Localization.Key.T_BuildingShouldHaveMoreItems, true, BRT_Localization.Key.Building) },

					{ EventType.LoveThisWeapon, new TypeInfo(1, BRT_Localization.Key.T_LoveThisWeapon, true, BRT_Localization.Key.Weapon) },

				};
				// --------------------------
				// Static Region Ends HERE
				// --------------------------

				BRT_Localization.Key localizationKey;
				/// <summary>
				/// Null for events whose text needs no building or weapon name.
				/// </summary>
				BRT_Localization.Key? defaultNameLocalizationKey;
				int happinessAmount;
				bool isParkThought;


				// Constructor
				public TypeInfo(int happinessAmount, BRT_Localization.Key localizationKey, bool isParkThought = false, BRT_Localization.Key? defaultNameLocalizationKey = null) {
					this.happinessAmount = happinessAmount;
					this.localizationKey = localizationKey;
					this.isParkThought = isParkThought;
					this.defaultNameLocalizationKey = defaultNameLocalizationKey;
				}

				/// <summary>
				/// Dictionary indexer, so an event type absent from the table throws
				/// KeyNotFoundException.
				/// </summary>
				public static TypeInfo GetTypeInfo(EventType type) {
					return typeInfoDic[type];
				}

				public bool IsParkThought() {
					return isParkThought;
				}

				/*
				 * Returns the Localization Key
				 * */
				public BRT_Localization.Key GetLocalizationKey() {
					return localizationKey;
				}

				/*
				 * Returns the Default Name Localization Key
				 * */
				public BRT_Localization.Key? GetDefaultNameLocalizationKey() {
					return defaultNameLocalizationKey;
				}

				/*
				 * Returns the Happiness amount
				 * */
				public int GetHappinessAmount() {
					return happinessAmount;
				}
			}


		}

		/// <summary>
		/// One need on a 0 to AMOUNT_MAX scale; [Serializable] lets it be stored inside
		/// Needs.SaveObject.
		/// </summary>
		[System.Serializable]
		public class Need {
			public const int AMOUNT_MAX = 100;

			/// <summary>
			/// Any value without its own case falls through default to the hunger text.
			/// </summary>
			public static string GetText(Type type) {
				switch(type) {
					default:
					case Type.Hunger: return BRT_Localization.GetString(BRT_Localization.Key.Hunger);
					case Type.Thirst: return BRT_Localization.GetString(BRT_Localization.Key.Thirst);
					case Type.Bladder: return BRT_Localization.GetString(BRT_Localization.Key.Bladder);
					case Type.Excitement: return BRT_Localization.GetString(BRT_Localization.Key.Excitement);
					case Type.Energy: return BRT_Localization.GetString(BRT_Localization.Key.Energy);
				}
			}

			public enum Type {
				Hunger,
				Thirst,
				Bladder,
				Excitement,
				Energy,
			}

			public Type type;
			public int amount;

			public Need(Type type, int amount) {
				this.type = type;
				this.amount = amount;
			}

			/// <summary>
			/// Example: 45 gives 0.45.
			/// </summary>
			public float GetAmountNormalized() {
				return amount * 1f / AMOUNT_MAX;
			}

			/// <summary>
			/// Clamps to 0 to 100; the default adds one point.
			/// </summary>
			public void AddAmount(int addAmount = 1) {
				this.amount += addAmount;
				if (amount > AMOUNT_MAX) {
					amount = AMOUNT_MAX;
				}
				if (amount < 0) {
					amount = 0;
				}
			}

			/// <summary>
			/// Floors at 0; the default removes one point.
			/// </summary>
			public void RemoveAmount(int removeAmount = 1) {
				this.amount -= removeAmount;
				if (amount < 0) {
					amount = 0;
				}
			}
		}

		/// <summary>
		/// Per-guest timeline. Each handler wraps a guest event in a Data subclass, and AddLogEntry
		/// stamps it with the current tick, updates the current action text, copies it to
		/// GlobalGuestLog and raises OnAddedEntry.
		/// </summary>
		public class GuestLog {
			public class AddedEntryEventArgs : EventArgs {
				public Entry entry;
			}

			public event EventHandler<AddedEntryEventArgs> OnAddedEntry;

			/// <summary>
			/// Category of a log entry; HappinessEvent entries also carry the specific
			/// Happiness.EventType.
			/// </summary>
			public enum EventType {
				GoingToWaitingQueue,
				EnteredWaitingQueue,
				EnteredBuilding,
				LeftBuilding,
				LeftQueue,
				GrabbedItem,
				DroppedItem,
				HappinessEvent,
				LeavingPark,
			}

			/// <summary>
			/// One timeline row: the tick it was logged at and its payload; the same object is
			/// stored in the global log.
			/// </summary>
			public class Entry {
				public int timeTick;
				public Data data;

				public override string ToString() {
					return "T" + timeTick + " - " + data;
				}

				public bool IsHappinessEvent() {
					return data.eventType == EventType.HappinessEvent;
				}

				/// <summary>
				/// GoingToWaitingQueue through LeftQueue count as building events; item, happiness
				/// and leaving entries do not.
				/// </summary>
				public bool IsBuildingEvent() {
					return data.eventType == EventType.GoingToWaitingQueue ||
						data.eventType == EventType.EnteredWaitingQueue ||
						data.eventType == EventType.EnteredBuilding ||
						data.eventType == EventType.LeftBuilding ||
						data.eventType == EventType.LeftQueue;
				}

				public bool IsItemEvent() {
					return data.eventType == EventType.GrabbedItem ||
						data.eventType == EventType.DroppedItem;
				}

				/// <summary>
				/// Matches plain building data (and EnteredBuildingData, which derives from it) and
				/// building happiness data by reference; item and plain happiness entries always
				/// return false.
				/// </summary>
				public bool IsRelatedToBuilding(BaseBuildingComplete baseBuildingComplete) {
					if (data is Data.BuildingCompleteData) {
						return (data as Data.BuildingCompleteData).baseBuildingComplete == baseBuildingComplete;
					} else if (data is Data.BuildingCompleteHappinessEventData) {
						return (data as Data.BuildingCompleteHappinessEventData).baseBuildingComplete == baseBuildingComplete;
					}
					return false;
				}
			}

			/// <summary>
			/// Base payload holding the category; the nested subclasses add the building, item or
			/// happiness event, and ToString is what the log displays.
			/// </summary>
			public class Data {
				public EventType eventType;

				public override string ToString() {
					return string.Empty + eventType;
				}

				public class BuildingCompleteData : Data {
					public BaseBuildingComplete baseBuildingComplete;

					public override string ToString() {
						// Needs baseBuildingComplete to be set, since it calls into it.
						return string.Empty + eventType + ", " + baseBuildingComplete.GetBuildingType();
					}

				}

				/// <summary>
				/// Also records how many ticks the guest waited, displayed in seconds with two
				/// decimals.
				/// </summary>
				public class EnteredBuildingData : BuildingCompleteData {
					public int waitingQueueTimeTicks;

					public override string ToString() {
						return string.Empty + eventType + ", WaitTimeS: " + TimeTickSystem.GetSecondsFromTick(waitingQueueTimeTicks).ToString("F2") + " - " + baseBuildingComplete.GetBuildingType();
					}

				}

				public class ParkItemData : Data {
					public Park.Item parkItem;

					public override string ToString() {
						return string.Empty + eventType + ", " + parkItem;
					}

				}

				// Happiness Events
				public class HappinessEventData : Data {
					/// <summary>
					/// The specific happiness event; its ToString is the localized event text
					/// rather than the category.
					/// </summary>
					public Happiness.EventType happinessEvent;

					public override string ToString() {
						return Happiness.GetText(happinessEvent);
					}

				}

				public class ParkItemHappinessEventData : HappinessEventData {
					public Park.Item parkItem;

					public override string ToString() {
						// The item's or building's name is passed in bold as an argument to the
						// localized text.
						return Happiness.GetText(happinessEvent, "<b>" + parkItem.GetNameString() + "</b>");
					}

				}
				public class BuildingCompleteHappinessEventData : HappinessEventData {
					public BaseBuildingComplete baseBuildingComplete;

					public override string ToString() {
						return Happiness.GetText(happinessEvent, "<b>" + baseBuildingComplete.name + "</b>");
					}

				}
			}

			Guest guest;
			List<Entry> entryList;
			/// <summary>
			/// What the guest is doing now; it starts as walking around and changes only with
			/// building and leaving entries.
			/// </summary>
			string currentActionText;

			public GuestLog(Guest guest) {
				this.guest = guest;

				entryList = new List<Entry>();
				currentActionText = BRT_Localization.GetString(BRT_Localization.Key.WalkingAround);

				// This tick subscription only serves to unsubscribe once the guest is destroyed;
				// the guest event subscriptions below are not removed in this class.
				TimeTickSystem.OnTimeTick += TimeTickSystem_OnTimeTick;
				guest.OnHappinessEvent += Guest_OnHappinessEvent;
				guest.OnAddedToQueue += Guest_OnAddedToQueue;
				guest.OnEnteredQueue += Guest_OnEnteredQueue;
				guest.OnEnteredBuilding += Guest_OnEnteredBuilding;
				guest.OnLeftBuilding += Guest_OnLeftBuilding;
				guest.OnLeftQueue += Guest_OnLeftQueue;
				guest.OnGrabbedItem += Guest_OnGrabbedItem;
				guest.OnDroppedItem += Guest_OnDroppedItem;
				guest.OnGoingToLeavePark += Guest_OnGoingToLeavePark;
			}

			/// <summary>
			/// Localized label per category; values without their own case go through default.
			/// </summary>
			public static string GetText(EventType eventType) {
				switch(eventType) {
					default:
					case EventType.GoingToWaitingQueue: return BRT_Localization.GetString(BRT_Localization.Key.GoingToWaitingQueue);
					case EventType.EnteredWaitingQueue: return BRT_Localization.GetString(BRT_Localization.Key.EnteredWaitingQueue);
					case EventType.EnteredBuilding: return BRT_Localization.GetString(BRT_Localization.Key.EnteredBuilding);
					case EventType.LeftBuilding: return BRT_Localization.GetString(BRT_Localization.Key.LeftBuilding);
					case EventType.LeftQueue: return BRT_Localization.GetString(BRT_Localization.Key.LeftQueue);
					case EventType.GrabbedItem: return BRT_Localization.GetString(BRT_Localization.Key.GrabbedItem);
					case EventType.DroppedItem: return BRT_Localization.GetString(BRT_Localization.Key.DroppedItem);
					case EventType.HappinessEvent: return BRT_Localization.GetString(BRT_Localization.Key.HappinessEvent);
				}
			}

			private void Guest_OnGoingToLeavePark(object sender, EventArgs e) {
				AddLogEntry(new Data {
					eventType = EventType.LeavingPark,
				});
			}


			/// <summary>
			/// Removes itself on the first tick after destruction; nothing else runs here.
			/// </summary>
			private void TimeTickSystem_OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
				if (guest.isDestroyed) {
					TimeTickSystem.OnTimeTick -= TimeTickSystem_OnTimeTick;
				}
			}

			private void Guest_OnDroppedItem(object sender, ParkItemEventArgs e) {
				AddLogEntry(new Data.ParkItemData {
					eventType = EventType.DroppedItem,
					parkItem = e.parkItem,
				});
			}

			private void Guest_OnGrabbedItem(object sender, ParkItemEventArgs e) {
				AddLogEntry(new Data.ParkItemData {
					eventType = EventType.GrabbedItem,
					parkItem = e.parkItem,
				});
			}

			private void Guest_OnLeftQueue(object sender, BaseBuildingCompleteEventArgs e) {
				AddLogEntry(new Data.BuildingCompleteData {
					eventType = EventType.LeftQueue,
					baseBuildingComplete = e.baseBuildingComplete,
				});
			}

			private void Guest_OnLeftBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				AddLogEntry(new Data.BuildingCompleteData {
					eventType = EventType.LeftBuilding,
					baseBuildingComplete = e.baseBuildingComplete,
				});
			}

			/// <summary>
			/// Snapshots the queue ticks. WaitingQueueHandler does not reset them on entering a
			/// building, so this is the wait that just ended, or 0 if the guest never queued.
			/// </summary>
			private void Guest_OnEnteredBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				AddLogEntry(new Data.EnteredBuildingData {
					eventType = EventType.EnteredBuilding,
					baseBuildingComplete = e.baseBuildingComplete,
					waitingQueueTimeTicks = guest.waitingQueueHandler.GetWaitingQueueTicks(),
				});
			}

			private void Guest_OnEnteredQueue(object sender, BaseBuildingCompleteEventArgs e) {
				AddLogEntry(new Data.BuildingCompleteData {
					eventType = EventType.EnteredWaitingQueue,
					baseBuildingComplete = e.baseBuildingComplete,
				});
			}

			private void Guest_OnAddedToQueue(object sender, BaseBuildingCompleteEventArgs e) {
				AddLogEntry(new Data.BuildingCompleteData {
					eventType = EventType.GoingToWaitingQueue,
					baseBuildingComplete = e.baseBuildingComplete,
				});
			}

			/// <summary>
			/// Checks the two subclasses before the base type, because both are also
			/// HappinessEventArgs and would otherwise be logged without their building or item. A
			/// null argument only logs an error.
			/// </summary>
			private void Guest_OnHappinessEvent(object sender, Happiness.HappinessEventArgs e) {
				if (e is Happiness.BuildingCompleteHappinessEventArgs) {
					AddLogEntry(new Data.BuildingCompleteHappinessEventData {
						eventType = EventType.HappinessEvent,
						happinessEvent = e.eventType,
						baseBuildingComplete = (e as Happiness.BuildingCompleteHappinessEventArgs).baseBuildingComplete,
					});
				} else if (e is Happiness.ParkItemHappinessEventArgs) {
					AddLogEntry(new Data.ParkItemHappinessEventData {
						eventType = EventType.HappinessEvent,
						happinessEvent = e.eventType,
						parkItem = (e as Happiness.ParkItemHappinessEventArgs).parkItem,
					});
				} else if (e != null) {
					AddLogEntry(new Data.HappinessEventData {
						eventType = EventType.HappinessEvent,
						happinessEvent = e.eventType,
					});
				} else {
					Debug.LogError("Unknown HappinessEvent Type! " + e);
				}
			}

			/// <summary>
			/// The three building cases cast data to Data.BuildingCompleteData, so entries of those
			/// categories must be created with that class or a subclass; item, happiness and other
			/// entries leave the action text as it was.
			/// </summary>
			public void AddLogEntry(Data data) {
				// Current TimeTickSystem time; GlobalGuestLog's backward scan relies on entries
				// getting these stamps in order.
				int time = TimeTickSystem.GetTime();

				Entry entry = new Entry {
					timeTick = time,
					data = data,
				};
				entryList.Add(entry);

				switch (entry.data.eventType) {
					case EventType.GoingToWaitingQueue:
						currentActionText = BRT_Localization.GetString(BRT_Localization.Key.GoingToWaitingQueue) + " <b>" + (data as Data.BuildingCompleteData).baseBuildingComplete.name + "</b>";
						break;
					case EventType.EnteredWaitingQueue:
						currentActionText = BRT_Localization.GetString(BRT_Localization.Key.QueuingForBuilding, "<b>" + (data as Data.BuildingCompleteData).baseBuildingComplete.name + "</b>");
						break;
					case EventType.EnteredBuilding:
						currentActionText = BRT_Localization.GetString(BRT_Localization.Key.InsideBuilding, "<b>" + (data as Data.BuildingCompleteData).baseBuildingComplete.name + "</b>");
						break;
					case EventType.LeftBuilding:
					case EventType.LeftQueue:
						currentActionText = BRT_Localization.GetString(BRT_Localization.Key.WalkingAround);
						break;
					case EventType.LeavingPark:
						currentActionText = BRT_Localization.GetString(BRT_Localization.Key.LeavingPark);
						break;
				}

				// GlobalGuestLog.Init must have run, since this appends to its list.
				GlobalGuestLog.AddLogEntry(guest, entry);

				// Event
				if (OnAddedEntry != null) OnAddedEntry(this, new AddedEntryEventArgs { entry = entry });
			}

			/// <summary>
			/// The live list is returned, not a copy.
			/// </summary>
			public List<Entry> GetEntryList() {
				return entryList;
			}

			public string GetCurrentActionText() {
				return currentActionText;
			}

		}

		/// <summary>
		/// Park-wide history of every guest's log entries in insertion order. The queries scan
		/// backwards from the newest entry over a window of recent ticks and filter with a
		/// predicate.
		/// </summary>
		public class GlobalGuestLog {
			public class GuestEntry {
				public Guest guest;
				public GuestLog.Entry entry;

			}

			/// <summary>
			/// Null until Init and after CleanUp; AddLogEntry and the queries need it set.
			/// </summary>
			private static List<GuestEntry> guestEntryList;

			public GlobalGuestLog() {
			}

			public static void CleanUp() {
				guestEntryList = null;
			}

			public static void Init() {
				CleanUp();
				guestEntryList = new List<GuestEntry>();
			}

			public static void AddLogEntry(Guest guest, GuestLog.Entry entry) {
				GuestEntry guestEntry = new GuestEntry {
					guest = guest,
					entry = entry
				};
				guestEntryList.Add(guestEntry);
			}

			/// <summary>
			/// Entries of any category that refer to this building, including its happiness events.
			/// </summary>
			public static List<GuestEntry> GetGuestEntryListOfLastTicks_BuildingComplete(int tickAmount, BaseBuildingComplete baseBuildingComplete) {
				return GetGuestEntryListOfLastTicks(tickAmount, (GuestEntry guestEntry) => {
					// TEST if Guest Entry is related to this Building Complete
					return guestEntry.entry.IsRelatedToBuilding(baseBuildingComplete);
				});
			}

			public static List<GuestEntry> GetGuestEntryListOfLastTicks_ItemEvents(int tickAmount) {
				return GetGuestEntryListOfLastTicks(tickAmount, (GuestEntry guestEntry) => {
					return guestEntry.entry.IsItemEvent();
				});
			}

			public static List<GuestEntry> GetGuestEntryListOfLastTicks_HappinessEvents(int tickAmount) {
				return GetGuestEntryListOfLastTicks(tickAmount, (GuestEntry guestEntry) => {
					return guestEntry.entry.data.eventType == GuestLog.EventType.HappinessEvent;
				});
			}

			public static List<GuestEntry> GetGuestEntryListOfLastTicks_HappinessEvents(int tickAmount, BaseBuildingComplete baseBuildingComplete) {
				return GetGuestEntryListOfLastTicks(tickAmount, (GuestEntry guestEntry) => {
					// TEST if Guest Entry is related to this Building Complete
					return guestEntry.entry.IsRelatedToBuilding(baseBuildingComplete) &&
						// TEST if is Happiness Event Type
						guestEntry.entry.data.eventType == GuestLog.EventType.HappinessEvent;
				});
			}

			public static List<GuestEntry> GetGuestEntryListOfLastTicks(int tickAmount) {
				return GetGuestEntryListOfLastTicks(tickAmount, (GuestEntry guestEntry) => {
					return true;
				});
			}

			/// <summary>
			/// Walks from the newest entry back and stops at the first one older than currentTime -
			/// tickAmount, so results come newest first. Example: at time 1000 with tickAmount 200,
			/// entries stamped 800 or later are tested and the scan ends at the first one stamped
			/// 799 or earlier. The early stop is valid as long as entries were added with
			/// non-decreasing stamps.
			/// </summary>
			public static List<GuestEntry> GetGuestEntryListOfLastTicks(int tickAmount, Func<GuestEntry, bool> validateGuestEntryFunc) {
				List<GuestEntry> includedGuestEntryList = new List<GuestEntry>();
				int currentTime = TimeTickSystem.GetTime();

				for (int i = guestEntryList.Count - 1; i >= 0; i--) {
					GuestEntry guestEntry = guestEntryList[i];
					if (guestEntry.entry.timeTick < currentTime - tickAmount) {
						// Out of tick range, break
						break;
					} else {
						if (validateGuestEntryFunc(guestEntry)) {
							includedGuestEntryList.Add(guestEntry);
						}
					}

				}

				return includedGuestEntryList;
			}
		}

		/// <summary>
		/// The guest's tastes used by the happiness checks and desirability scoring. SaveObject
		/// covers arena size, layout, weapon family and game mode; excitementBuildingType is not
		/// part of it, so Load leaves that field as it was.
		/// </summary>
		public class Preferences {
			public Arena.ArenaSize arenaSize;
			public Arena.ArenaLayout arenaLayout;
			public V_Item.Type weaponType;
			public Arena.GameMode.Type gameModeType;

			public Park.BuildingsHandler.BuildingType excitementBuildingType;

			[System.Serializable]
			private struct SaveObject {
				public Arena.ArenaSize arenaSize;
				public Arena.ArenaLayout arenaLayout;
				public V_Item.Type weaponType;
				public Arena.GameMode.Type gameModeType;
			}

			private SaveObject GetSaveObject() {
				return new SaveObject {
					arenaSize = arenaSize,
					arenaLayout = arenaLayout,
					weaponType = weaponType,
					gameModeType = gameModeType,
				};
			}

			public string Save() {
				SaveObject saveObject = GetSaveObject();

				return JsonUtility.ToJson(saveObject);
			}

			public void Load(string saveJson) {
				SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

				arenaSize = saveObject.arenaSize;
				arenaLayout = saveObject.arenaLayout;
				weaponType = saveObject.weaponType;
				gameModeType = saveObject.gameModeType;
			}

			// Print Preferences data
			public override string ToString() {
				// Debug listing of the four saved fields.
				return "arenaSize: " + arenaSize +
					"\narenaLayout: " + arenaLayout +
					"\nweaponType: " + weaponType +
					"\ngameModeType: " + gameModeType + "\n";
			}
		}

		/// <summary>
		/// Acceptance band per arena attribute: base plus or minus tolerance, both ends inclusive.
		/// </summary>
		public class DesiredArenaAttributes {
			public Arena.ArenaAttributes baseArenaAttributes;
			public Arena.ArenaAttributes toleranceArenaAttributes;

			/// <summary>
			/// With base 0.5 and tolerance 0.5, each attribute is accepted anywhere from 0 to 1.
			/// </summary>
			public DesiredArenaAttributes() {
				baseArenaAttributes = new Arena.ArenaAttributes {
					attr_openness = .5f,
					attr_size = .5f,
					attr_playerAmount = .5f,
					attr_weaponAmount = .5f,
				};
				toleranceArenaAttributes = new Arena.ArenaAttributes {
					attr_openness = .5f,
					attr_size = .5f,
					attr_playerAmount = .5f,
					attr_weaponAmount = .5f,
				};
			}

			/// <summary>
			/// Every attribute must be inside its band. Example: with openness tolerance 0.2 around
			/// 0.5, openness 0.71 fails because the band is 0.3 to 0.7.
			/// </summary>
			public bool IsArenaDesirable(Arena.ArenaAttributes arenaAttributes) {
				float baseTolerance_openness = baseArenaAttributes.attr_openness - toleranceArenaAttributes.attr_openness;
				float topTolerance_openness = baseArenaAttributes.attr_openness + toleranceArenaAttributes.attr_openness;

				float baseTolerance_size = baseArenaAttributes.attr_size - toleranceArenaAttributes.attr_size;
				float topTolerance_size = baseArenaAttributes.attr_size + toleranceArenaAttributes.attr_size;

				float baseTolerance_playerAmount = baseArenaAttributes.attr_playerAmount - toleranceArenaAttributes.attr_playerAmount;
				float topTolerance_playerAmount = baseArenaAttributes.attr_playerAmount + toleranceArenaAttributes.attr_playerAmount;

				float baseTolerance_weaponAmount = baseArenaAttributes.attr_weaponAmount - toleranceArenaAttributes.attr_weaponAmount;
				float topTolerance_weaponAmount = baseArenaAttributes.attr_weaponAmount + toleranceArenaAttributes.attr_weaponAmount;

				return arenaAttributes.attr_openness >= baseTolerance_openness && arenaAttributes.attr_openness <= topTolerance_openness &&
					arenaAttributes.attr_size >= baseTolerance_size && arenaAttributes.attr_size <= topTolerance_size &&
					arenaAttributes.attr_playerAmount >= baseTolerance_playerAmount && arenaAttributes.attr_playerAmount <= topTolerance_playerAmount &&
					arenaAttributes.attr_weaponAmount >= baseTolerance_weaponAmount && arenaAttributes.attr_weaponAmount <= topTolerance_weaponAmount;
			}
		}

		/// <summary>
		/// Scores how much this guest wants a building. Each time the guest is added to a queue or
		/// leaves a building, penalties are added for that building, for its game mode (arenas) or
		/// type (others), and for arenas or other buildings as a whole; every OnTimeTick_5 event
		/// lowers them all by one, so recently used options lose appeal and then recover.
		/// CalculateDesirability combines these with wait time, path distance, preferences and
		/// price.
		/// </summary>
		public class Desires {

			/// <summary>
			/// Breakdown of one score, passed out through OnCalculateDesireList.
			/// </summary>
			public struct DebugDesirability {
				public BaseBuildingComplete baseBuildingComplete;
				public float desirability;
				public float baseDesirability;
				public float waitTime;
				public float waitTimeNormalized;
				public float waitTimePenalty;
				public float distanceToEntrance;
				public float distanceToEntranceNormalized;
				public float distanceToEntrancePenalty;
				public float baseTypePenalty;
				public float typePenalty;
				public float specificBuildingCompletePenalty;

				public override string ToString() {
					return "baseBuildingComplete: " + baseBuildingComplete.GetBuildingType() +
						"\ndesirability: " + desirability +
						"\nbaseDesirability: " + baseDesirability +
						"\nwaitTime: " + waitTime +
						"\nwaitTimeNormalized: " + waitTimeNormalized +
						"\nwaitTimePenalty: " + waitTimePenalty +
						"\ndistanceToEntrance: " + distanceToEntrance +
						"\ndistanceToEntranceNormalized: " + distanceToEntranceNormalized +
						"\ndistanceToEntrancePenalty: " + distanceToEntrancePenalty +
						"\nbaseTypePenalty: " + baseTypePenalty +
						"\ntypePenalty: " + typePenalty +
						"\nspecificBuildingCompletePenalty: " + specificBuildingCompletePenalty +
						"\n";

				}
			}

			/// <summary>
			/// Clamp for the wait time and, in the same way, for the path distance.
			/// </summary>
			public const float MAX_WAIT_TIME = 400f;

			/// <summary>
			/// Broad penalties for all arenas and for all other buildings; floored at 0 on decay.
			/// </summary>
			private int arenaDesirePenalty;
			private int otherDesirePenalty;

			private DesiredArenaAttributes desiredArenaAttributes;
			/// <summary>
			/// Each list mirrors the keys of the matching dictionary, so the decay loops can walk
			/// and remove entries by index without changing a dictionary while enumerating it.
			/// </summary>
			private List<BaseBuildingComplete> buildingCompletePenaltyList;
			private List<Park.BuildingsHandler.BuildingType> buildingTypePenaltyList;
			private List<Arena.GameMode.Type> arenaGameModeTypePenaltyList;
			private Dictionary<BaseBuildingComplete, int> buildingCompletePenaltyDic;
			private Dictionary<Park.BuildingsHandler.BuildingType, int> buildingTypePenaltyDic;
			private Dictionary<Arena.GameMode.Type, int> arenaGameModeTypePenaltyDic;

			private Guest guest;

			public Desires(Guest guest) {
				this.guest = guest;
				desiredArenaAttributes = new DesiredArenaAttributes();

				buildingCompletePenaltyList = new List<BaseBuildingComplete>();
				buildingTypePenaltyList = new List<Park.BuildingsHandler.BuildingType>();
				arenaGameModeTypePenaltyList = new List<Arena.GameMode.Type>();
				buildingCompletePenaltyDic = new Dictionary<BaseBuildingComplete, int>();
				buildingTypePenaltyDic = new Dictionary<Park.BuildingsHandler.BuildingType, int>();
				arenaGameModeTypePenaltyDic = new Dictionary<Arena.GameMode.Type, int>();

				TimeTickSystem.OnTimeTick_5 += TimeTickSystem_OnTimeTick_5;
				guest.OnAddedToQueue += Guest_OnAddedToQueue;
				guest.OnLeftBuilding += Guest_OnLeftBuilding;
			}

			/// <summary>
			/// The building is taken from sender, since Guest raises these events with the building
			/// as sender. A guest who is added to a queue and later leaves that building gets the
			/// penalties twice.
			/// </summary>
			private void Guest_OnLeftBuilding(object sender, BaseBuildingCompleteEventArgs e) {
				AddDesirabilityPenalties(sender as BaseBuildingComplete);
			}

			private void Guest_OnAddedToQueue(object sender, BaseBuildingCompleteEventArgs e) {
				AddDesirabilityPenalties(sender as BaseBuildingComplete);
			}

			/// <summary>
			/// Adds 300 to the specific building, then either 100 to its game mode and 150 to the
			/// arena penalty if it is an arena, or 100 to its building type and 150 to the other
			/// penalty. Example: two calls for the same arena leave 600, 200 and 300.
			/// </summary>
			private void AddDesirabilityPenalties(BaseBuildingComplete baseBuildingComplete) {

				// For specific BaseBuildingComplete
				int specificBuildingCompletePenalty = 300;
				// Missing keys start at 0 before the addition.
				if (!buildingCompletePenaltyDic.ContainsKey(baseBuildingComplete)) {
					buildingCompletePenaltyDic[baseBuildingComplete] = 0;
				}
				buildingCompletePenaltyDic[baseBuildingComplete] += specificBuildingCompletePenalty;
				if (buildingCompletePenaltyList.IndexOf(baseBuildingComplete) == -1) {
					buildingCompletePenaltyList.Add(baseBuildingComplete);
				}

				if (baseBuildingComplete.IsArena()) {
					// For this arena game mode type
					Arena.GameMode.Type gameModeType = (baseBuildingComplete as Arena.BuildingComplete).GetArenaGameModeType();
					if (!arenaGameModeTypePenaltyDic.ContainsKey(gameModeType)) {
						arenaGameModeTypePenaltyDic[gameModeType] = 0;
					}
					arenaGameModeTypePenaltyDic[gameModeType] += 100;
					if (arenaGameModeTypePenaltyList.IndexOf(gameModeType) == -1) {
						arenaGameModeTypePenaltyList.Add(gameModeType);
					}

					// Small penalty for all arenas
					int baseTypePenalty = 150;
					arenaDesirePenalty += baseTypePenalty;
				} else {
					// For this Building Type
					if (!buildingTypePenaltyDic.ContainsKey(baseBuildingComplete.GetBuildingType())) {
						buildingTypePenaltyDic[baseBuildingComplete.GetBuildingType()] = 0;
					}
					buildingTypePenaltyDic[baseBuildingComplete.GetBuildingType()] += 100;
					if (buildingTypePenaltyList.IndexOf(baseBuildingComplete.GetBuildingType()) == -1) {
						buildingTypePenaltyList.Add(baseBuildingComplete.GetBuildingType());
					}
					otherDesirePenalty += 150;
				}
			}

			/// <summary>
			/// Decay step; stops and unsubscribes once the guest is destroyed. Each call lowers
			/// every penalty by one, so a 300 building penalty lasts 300 OnTimeTick_5 events.
			/// </summary>
			private void TimeTickSystem_OnTimeTick_5(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
				if (guest.isDestroyed) {
					TimeTickSystem.OnTimeTick_5 -= TimeTickSystem_OnTimeTick_5;
					return;
				}
				arenaDesirePenalty--;
				if (arenaDesirePenalty < 0) arenaDesirePenalty = 0;
				otherDesirePenalty--;
				if (otherDesirePenalty < 0) otherDesirePenalty = 0;

				// Reduce building complete penalties
				for (int i = 0; i < buildingCompletePenaltyList.Count; i++) {
					BaseBuildingComplete currentBaseBuildingComplete = buildingCompletePenaltyList[i];
					buildingCompletePenaltyDic[currentBaseBuildingComplete]--;
					// An entry that reaches 0 is removed from both the dictionary and its list,
					// and i steps back because the next key moved into slot i.
					if (buildingCompletePenaltyDic[currentBaseBuildingComplete] <= 0) {
						buildingCompletePenaltyDic.Remove(currentBaseBuildingComplete);
						buildingCompletePenaltyList.Remove(currentBaseBuildingComplete);
						i--;
					}
				}
				// Reduce building type penalties
				for (int i = 0; i < buildingTypePenaltyList.Count; i++) {
					Park.BuildingsHandler.BuildingType currentBuildingType = buildingTypePenaltyList[i];
					buildingTypePenaltyDic[currentBuildingType]--;
					if (buildingTypePenaltyDic[currentBuildingType] <= 0) {
						buildingTypePenaltyDic.Remove(currentBuildingType);
						buildingTypePenaltyList.Remove(currentBuildingType);
						i--;
					}
				}
				// Reduce arena game mode penalties
				for (int i = 0; i < arenaGameModeTypePenaltyList.Count; i++) {
					Arena.GameMode.Type gameModeType = arenaGameModeTypePenaltyList[i];
					arenaGameModeTypePenaltyDic[gameModeType]--;
					if (arenaGameModeTypePenaltyDic[gameModeType] <= 0) {
						arenaGameModeTypePenaltyDic.Remove(gameModeType);
						arenaGameModeTypePenaltyList.Remove(gameModeType);
						i--;
					}
				}
			}

			/// <summary>
			/// Desirability as a sum of bonuses and penalties. Buildings that solve excitement
			/// start at 150 (arenas) or 100 (others); wait time, path distance and the active
			/// penalties are subtracted; arenas then gain 70 for each preference match and for a
			/// great price, lose 50 when expensive and 9999 when too expensive. Example: an arena
			/// with average wait 200 (minus 50), path 40 (minus 8), no penalties, a price between
			/// the limits, matching weapon and game mode and no layout or size preference gives 150
			/// - 50 - 8 + 280 = 372.
			/// </summary>
			public float CalculateDesirability(BaseBuildingComplete baseBuildingComplete, out DebugDesirability debugDesirability) {
				float desire = 0;


				debugDesirability = new DebugDesirability();
				debugDesirability.baseBuildingComplete = baseBuildingComplete;

				// Base Desire for Excitement
				if (baseBuildingComplete.CanSolveNeed(Need.Type.Excitement)) {
					int arenaBaseDesire = 150;
					int buildingBaseDesire = 100;
					if (baseBuildingComplete.IsArena()) {
						// Arenas have bigger base desire
						desire += arenaBaseDesire;
						debugDesirability.baseDesirability = arenaBaseDesire;
					} else {
						// Any other building has less base desire
						desire += buildingBaseDesire;
						debugDesirability.baseDesirability = buildingBaseDesire;
					}
				}

				// Desire Modifiers

				// By Current Waiting Queue Time
				float waitTime = baseBuildingComplete.GetWaitingQueueAverageWaitTime();
				debugDesirability.waitTime = waitTime;

				// Prevent from adding too many guests to the same queue
				if (waitTime >= MAX_WAIT_TIME && baseBuildingComplete.GetGuestCountInWaitingQueue() >= 7) {
					// A large flat penalty when the queue is both long (average of MAX_WAIT_TIME
					// or more) and holds at least seven guests; GetBestExcitementBuilding refuses
					// scores of -1000 or lower, so such buildings are not chosen there.
					desire -= 9999;
				}

				waitTime = Mathf.Clamp(waitTime, 0f, MAX_WAIT_TIME);
				// Example: a wait of 200 gives 0.5 and a penalty of 50; anything of 400 or more
				// gives the full 100.
				float waitTimeNormalized = waitTime / MAX_WAIT_TIME;
				desire -= waitTimeNormalized * 100f;

				debugDesirability.waitTimeNormalized = waitTimeNormalized;
				debugDesirability.waitTimePenalty = waitTimeNormalized * 100f;

				// By Distance
				Vector3 pointPosition = baseBuildingComplete.GetWaitingQueue().GetEntrancePosition();
				GridPathfindingSystem.GridPathfinding gridPathfinding = Park.pathfinding as GridPathfindingSystem.GridPathfinding;
				// Path length is node count times node size, so an empty path counts as 0.
				// Park.pathfinding must be a GridPathfinding, since `as` would otherwise leave
				// null and the call would throw.
				float distanceToEntrance = gridPathfinding.GetPath(guest.GetPosition(), pointPosition).Count * gridPathfinding.GetNodeSize();
				debugDesirability.distanceToEntrance = distanceToEntrance;

				distanceToEntrance = Mathf.Clamp(distanceToEntrance, 0f, MAX_WAIT_TIME);
				float distanceToEntranceNormalized = distanceToEntrance / MAX_WAIT_TIME;
				// Example: 40 units gives 0.1 and a penalty of 8; 400 units or more gives the full
				// 80.
				desire -= distanceToEntranceNormalized * 80f;

				debugDesirability.distanceToEntranceNormalized = distanceToEntranceNormalized;
				debugDesirability.distanceToEntrancePenalty = distanceToEntranceNormalized * 80f;

				// The broad arena or other penalty applies only to buildings that can solve
				// excitement, while the game-mode or type penalty and the specific-building
				// penalty below apply to every building.
				if (baseBuildingComplete.CanSolveNeed(Need.Type.Excitement)) {
					// By Type
					int basePenalty = 0;
					// Base type
					if (baseBuildingComplete.IsArena()) {
						// Arenas
						basePenalty = arenaDesirePenalty;
					} else {
						// Other buildings
						basePenalty = otherDesirePenalty;
					}

					desire -= basePenalty;
					debugDesirability.baseTypePenalty = basePenalty;
				}

				// Specific type
				int specificPenalty = 0;
				if (baseBuildingComplete.IsArena()) {
					Arena.GameMode.Type gameModeType = (baseBuildingComplete as Arena.BuildingComplete).GetArenaGameModeType();
					if (arenaGameModeTypePenaltyDic.ContainsKey(gameModeType)) {
						specificPenalty = arenaGameModeTypePenaltyDic[gameModeType];
					}
				} else {
					if (buildingTypePenaltyDic.ContainsKey(baseBuildingComplete.GetBuildingType())) {
						specificPenalty = buildingTypePenaltyDic[baseBuildingComplete.GetBuildingType()];
					}
				}
				desire -= specificPenalty;
				debugDesirability.typePenalty = specificPenalty;

				if (buildingCompletePenaltyDic.ContainsKey(baseBuildingComplete)) {
					int specificBuildingCompletePenalty = buildingCompletePenaltyDic[baseBuildingComplete];
					desire -= specificBuildingCompletePenalty;
					debugDesirability.specificBuildingCompletePenalty = specificBuildingCompletePenalty;
				}

				// Recorded before the preference and price adjustments below, so the debug value
				// can differ from the returned score.
				debugDesirability.desirability = desire;

				// Preferences Bonus
				if (baseBuildingComplete.IsArena()) {
					// None for layout or size counts as a match, as in the happiness logic; weapon
					// family and game mode must be equal.
					Arena.BuildingComplete arenaBuildingComplete = baseBuildingComplete as Arena.BuildingComplete;
					if (V_Item.GetWeaponType(baseBuildingComplete.buildingWeaponType.GetWeaponItemType()) == guest.preferences.weaponType) {
						desire += 70;
					}
					if (arenaBuildingComplete.GetArenaGameModeType() == guest.preferences.gameModeType) {
						desire += 70;
					}
					if (arenaBuildingComplete.GetArenaLayout() == guest.preferences.arenaLayout || guest.preferences.arenaLayout == Arena.ArenaLayout.None) {
						desire += 70;
					}
					if (arenaBuildingComplete.GetArenaSize() == guest.preferences.arenaSize || guest.preferences.arenaSize == Arena.ArenaSize.None) {
						desire += 70;
					}

					// Price limits are 90%, 110% and 130% of the arena's expected price, the same
					// ones the happiness checks use.
					guest.CalculateArenaValue(arenaBuildingComplete, out float arenaGreatValue, out float arenaExpensive, out float arenaTooExpensive);
					GoldCost arenaGoldCost = arenaBuildingComplete.GetGoldCost();
					if (arenaGoldCost.amount < arenaGreatValue) {
						desire += 70f;
					}
					if (arenaGoldCost.amount > arenaExpensive) {
						desire -= 50f;
					}
					if (arenaGoldCost.amount > arenaTooExpensive) {
						desire -= 9999f;
					}
				} else if (baseBuildingComplete.CanSolveNeed(Need.Type.Excitement)) {
					// Other buildings
					if (V_Item.GetWeaponType(baseBuildingComplete.buildingWeaponType.GetWeaponItemType()) == guest.preferences.weaponType) {
						desire += 70;
					}
					if (baseBuildingComplete.GetBuildingType() == guest.preferences.excitementBuildingType) {
						desire += 70;
					}
				}
				return desire;
			}
		}

		/// <summary>
		/// Builds each guest's 512 by 512 sprite sheet from shared spritesheets: random hair, beard
		/// and body variants, a random skin tint applied through a mask on the head, and one random
		/// hair colour for hair and beard, all laid over a common base image. GetTexture creates it
		/// once and caches it; ReplaceWeaponTexture rebuilds it with weapon art drawn into the
		/// bottom rows and raises OnTextureChanged.
		/// </summary>
		public class GuestSprite {

			/// <summary>
			/// Source pixel blocks shared by all guests, filled on the first CreateTexture call.
			/// Per-guest copies are the ones tinted, so these caches stay untouched.
			/// </summary>
			static Color[] headDownPixels_Static;
			static Color[] headRightPixels_Static;
			static Color[] headUpPixels_Static;
			static Color[][] hairDownPixels_StaticArr;
			static Color[][] hairRightPixels_StaticArr;
			static Color[][] hairUpPixels_StaticArr;
			static Color[][] beardDownPixels_StaticArr;
			static Color[][] beardRightPixels_StaticArr;
			static Color[][] beardUpPixels_StaticArr;

			static Color[] spritesheetBasePixels;
			static Color[] spritesheetHandPixels;
			static Color[] spritesheetFootPixels;

			static Color[] black384x128;
			static Color[] black128x128;

			enum TextureType {
				Normal,
				SkinMask,
				HairMask,
			}

			private enum BodyPart {
				Head_Down,
				Head_Right,
				Head_Up,
				Body_Down,
				Body_Right,
				Body_Up,
			}

			public event EventHandler OnTextureChanged;

			/// <summary>
			/// Cached sheet; null until the first GetTexture and briefly while ReplaceWeaponTexture
			/// rebuilds it.
			/// </summary>
			public Texture2D texture;
			/// <summary>
			/// Picks the source sheet for a body part: head parts use the head sheet or one of its
			/// masks, body parts always use the same body sheet whatever textureType is.
			/// </summary>
			Texture2D GetTexture(TextureType textureType, BodyPart bodyPart) {
				switch (bodyPart) {
					case BodyPart.Head_Down:
					case BodyPart.Head_Right:
					case BodyPart.Head_Up:
						switch (textureType) {
							default:
							case TextureType.Normal: return Assets.i.t_spritesheetHead;
							case TextureType.SkinMask: return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_SkinMask;
							case TextureType.HairMask: return NinjaTycoonInspectorContainer.i.spritesheetPeasantHead_HairMask;
						}
					case BodyPart.Body_Down:
					case BodyPart.Body_Right:
					case BodyPart.Body_Up:
						return NinjaTycoonInspectorContainer.i.spritesheetNinjaBody;
				}
				return null;
			}

			/// <summary>
			/// Turns a variant index into a cell: three columns per group (down, right, up) and
			/// eight rows, so the column is the part's offset plus (index / 8) * 3 and the row is
			/// index % 8. Example: index 10 for Head_Right reads column 4, row 2.
			/// </summary>
			Color[] GetDefaultColorArr(TextureType textureType, BodyPart bodyPart, int index) {
				Texture2D texture = GetTexture(textureType, bodyPart);
				switch (bodyPart) {
					default:
					case BodyPart.Head_Down: return GetColorArr(texture, (int)(index / 8f) * 3, index % 8, 128);
					case BodyPart.Head_Right: return GetColorArr(texture, 1 + (int)(index / 8f) * 3, index % 8, 128);
					case BodyPart.Head_Up: return GetColorArr(texture, 2 + (int)(index / 8f) * 3, index % 8, 128);
					case BodyPart.Body_Down: return GetColorArr(texture, (int)(index / 8f) * 3, index % 8, 128);
					case BodyPart.Body_Right: return GetColorArr(texture, 1 + (int)(index / 8f) * 3, index % 8, 128);
					case BodyPart.Body_Up: return GetColorArr(texture, 2 + (int)(index / 8f) * 3, index % 8, 128);
				}
			}

			Color[] GetColorArr(Texture2D tex, int col, int row, int squareSize) {
				return GetColorArr(tex, col, row, squareSize, squareSize);
			}

			Color[] GetColorArr(Texture2D tex, int col, int row, int colSize, int rowSize) {
				// Cells are addressed by column and row times the cell size; Texture2D.GetPixels
				// counts from the bottom-left, so row 0 is the bottom row.
				return tex.GetPixels(colSize * col, rowSize * row, colSize, rowSize);
			}

			/// <summary>
			/// Lazily created and cached: later calls return the same texture until
			/// ReplaceWeaponTexture swaps it.
			/// </summary>
			public Texture2D GetTexture() {
				if (texture != null) {
					return texture;
				}
				texture = CreateTexture(true);
				return texture;
			}

			private Texture2D CreateTexture(bool scaleTo256) {
				// The transparent buffers double as the guard for the whole block, so all static
				// caches are filled together on the first call.
				if (black384x128 == null) {
					// Precalculated variables
					black384x128 = new Color[384 * 128];
					// Color(0, 0, 0, 0) is fully transparent; these buffers erase weapon areas
					// before new weapon art is drawn.
					for (int i = 0; i < black384x128.Length; i++) {
						black384x128[i] = new Color(0, 0, 0, 0);
					}
					black128x128 = new Color[128 * 128];
					for (int i = 0; i < black128x128.Length; i++) {
						black128x128[i] = new Color(0, 0, 0, 0);
					}
					// Head cells come from row 0 only, one per facing.
					headDownPixels_Static = GetColorArr(Assets.i.t_spritesheetHead, 0, 0, 128);
					headRightPixels_Static = GetColorArr(Assets.i.t_spritesheetHead, 1, 0, 128);
					headUpPixels_Static = GetColorArr(Assets.i.t_spritesheetHead, 2, 0, 128);
					hairDownPixels_StaticArr = new Color[8][];
					hairRightPixels_StaticArr = new Color[8][];
					hairUpPixels_StaticArr = new Color[8][];
					// Eight hair and eight beard variants, one row each, with the three facings in
					// columns 0 to 2.
					for (int i = 0; i < 8; i++) {
						hairDownPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetHair, 0, i, 128);
						hairRightPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetHair, 1, i, 128);
						hairUpPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetHair, 2, i, 128);
					}
					beardDownPixels_StaticArr = new Color[8][];
					beardRightPixels_StaticArr = new Color[8][];
					beardUpPixels_StaticArr = new Color[8][];
					for (int i = 0; i < 8; i++) {
						beardDownPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetBeard, 0, i, 128);
						beardRightPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetBeard, 1, i, 128);
						beardUpPixels_StaticArr[i] = GetColorArr(Assets.i.t_spritesheetBeard, 2, i, 128);
					}

				}


				// Head
				Color[] headDownPixels = new Color[headDownPixels_Static.Length];
				// Copied so tinting and merging work on this guest's own arrays and never change
				// the shared caches.
				headDownPixels_Static.CopyTo(headDownPixels, 0);

				Color[] headRightPixels = new Color[headRightPixels_Static.Length];
				headRightPixels_Static.CopyTo(headRightPixels, 0);

				Color[] headUpPixels = new Color[headUpPixels_Static.Length];
				headUpPixels_Static.CopyTo(headUpPixels, 0);

				// Hair
				int hairIndex = UnityEngine.Random.Range(0, 8);
				// hairIndex and beardIndex are drawn separately, so any hair can pair with any
				// beard.
				Color[] hairDownPixels = new Color[hairDownPixels_StaticArr[hairIndex].Length];
				hairDownPixels_StaticArr[hairIndex].CopyTo(hairDownPixels, 0);
				Color[] hairRightPixels = new Color[hairRightPixels_StaticArr[hairIndex].Length];
				hairRightPixels_StaticArr[hairIndex].CopyTo(hairRightPixels, 0);
				Color[] hairUpPixels = new Color[hairUpPixels_StaticArr[hairIndex].Length];
				hairUpPixels_StaticArr[hairIndex].CopyTo(hairUpPixels, 0);

				// Beard
				int beardIndex = UnityEngine.Random.Range(0, 8);
				Color[] beardDownPixels = new Color[beardDownPixels_StaticArr[hairIndex].Length];
				beardDownPixels_StaticArr[beardIndex].CopyTo(beardDownPixels, 0);
				Color[] beardRightPixels = new Color[beardRightPixels_StaticArr[hairIndex].Length];
				beardRightPixels_StaticArr[beardIndex].CopyTo(beardRightPixels, 0);
				Color[] beardUpPixels = new Color[beardUpPixels_StaticArr[hairIndex].Length];
				beardUpPixels_StaticArr[beardIndex].CopyTo(beardUpPixels, 0);


				// Skin Tint
				int skinColorIndex = GameSettings.GetRandomIndex_SkinColor();
				// Tints only the pixels inside the head skin mask, one mask cell per facing, all
				// with the same skin colour.
				MyUtils.TintColorArrayInsideMask(headDownPixels, GameState.GetSkinColor(skinColorIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 0, 0, 128));
				MyUtils.TintColorArrayInsideMask(headRightPixels, GameState.GetSkinColor(skinColorIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 1, 0, 128));
				MyUtils.TintColorArrayInsideMask(headUpPixels, GameState.GetSkinColor(skinColorIndex), GetColorArr(Assets.i.t_spritesheetHead_SkinMask, 2, 0, 128));

				// Hair Tint
				int hairColorIndex = GameSettings.GetRandomIndex_HairColor();
				// Beard and hair share one hair colour.
				MyUtils.TintColorArray(beardDownPixels, GameState.GetHairColor(hairColorIndex));
				MyUtils.TintColorArray(beardRightPixels, GameState.GetHairColor(hairColorIndex));
				MyUtils.TintColorArray(beardUpPixels, GameState.GetHairColor(hairColorIndex));
				MyUtils.TintColorArray(hairDownPixels, GameState.GetHairColor(hairColorIndex));
				MyUtils.TintColorArray(hairRightPixels, GameState.GetHairColor(hairColorIndex));
				MyUtils.TintColorArray(hairUpPixels, GameState.GetHairColor(hairColorIndex));

				// Merge
				MyUtils.MergeColorArrays(headDownPixels, beardDownPixels);
				// Beard layers are merged into the head first and hair layers afterwards, so hair
				// is applied last.
				MyUtils.MergeColorArrays(headRightPixels, beardRightPixels);
				MyUtils.MergeColorArrays(headUpPixels, beardUpPixels);

				MyUtils.MergeColorArrays(headDownPixels, hairDownPixels);
				MyUtils.MergeColorArrays(headRightPixels, hairRightPixels);
				MyUtils.MergeColorArrays(headUpPixels, hairUpPixels);



				// Body
				int bodyIndex = UnityEngine.Random.Range(0, 8);
				// Body cells are not tinted, so they are used as read.
				Color[] bodyDownPixels = GetColorArr(Assets.i.t_spritesheet_Guest_Body, 0, bodyIndex, 128);
				Color[] bodyRightPixels = GetColorArr(Assets.i.t_spritesheet_Guest_Body, 1, bodyIndex, 128);
				Color[] bodyUpPixels = GetColorArr(Assets.i.t_spritesheet_Guest_Body, 2, bodyIndex, 128);

				// Hand
				Color[] handPixels = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetHand, 0, 0, 64);
				// The foot pixels are cached because they are never tinted, while the hand pixels
				// are read every time because they are tinted with the skin colour.
				if (spritesheetFootPixels == null) {
					spritesheetFootPixels = GetColorArr(NinjaTycoonInspectorContainer.i.spritesheetFoot, 0, 0, 64);
				}
				Color[] footPixels = spritesheetFootPixels;

				// Hand Tint
				Color handColor = GameState.GetSkinColor(skinColorIndex);

				bool footsOnSomeSocks = false;
				if (footsOnSomeSocks) handColor = MyUtils.GetColorFromString("52565b");

				MyUtils.TintColorArray(handPixels, handColor);


				// Create Final Texture
				texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);

				// Base
				if (spritesheetBasePixels == null) {
					// The base image is read once and reused for every guest.
					spritesheetBasePixels = Assets.i.t_GuestSpriteSheet_Base.GetPixels(0, 0, 512, 512);
				}
				// The base fills the whole sheet; head, body, hand and foot are then drawn over
				// it, with heads at y 384, bodies at y 256, and hand and foot in the top-right
				// corner.
				texture.SetPixels(0, 0, 512, 512, spritesheetBasePixels);

				// Head
				texture.SetPixels(0, 384, 128, 128, headDownPixels);
				texture.SetPixels(128, 384, 128, 128, headRightPixels);
				texture.SetPixels(256, 384, 128, 128, headUpPixels);

				// Body
				texture.SetPixels(0, 256, 128, 128, bodyDownPixels);
				texture.SetPixels(128, 256, 128, 128, bodyRightPixels);
				texture.SetPixels(256, 256, 128, 128, bodyUpPixels);

				// Hand
				texture.SetPixels(384, 448, 64, 64, handPixels);

				// Foot
				texture.SetPixels(448, 448, 64, 64, footPixels);

				// Apply uploads the edited pixels before any scaling.
				texture.Apply();

				texture.name = "GuestSpritesheet_" + UnityEngine.Random.Range(1000, 9999);


				// Records the weapon variants this freshly built sheet counts as holding;
				// ReplaceWeaponTexture returns early when asked for the recorded variant of a
				// family.
				pistolType = V_Item.Type.Pistol;
				shotgunType = V_Item.Type.Shotgun_3;
				rifleType = V_Item.Type.Rifle_3;

				if (Options.LowMemoryMode) {
				}

				// GetTexture passes true, so the texture is scaled to 256 and compressed here.
				// ReplaceWeaponTexture passes false because it still has to call SetPixels, which
				// a compressed texture no longer accepts; it scales and compresses after drawing.
				if (scaleTo256) {
					// Scale to 256x256
					TextureScale.Bilinear(texture, 256, 256);
					texture.Compress(false);
				}

				return texture;
			}

			V_Item.Type pistolType, shotgunType, rifleType;
			/// <summary>
			/// Rebuilds the sheet for another weapon. The old texture is destroyed and
			/// CreateTexture rolls hair, beard, body and colours again, so the guest's look can
			/// change. Rifle and shotgun art goes into the bottom strips after erasing them;
			/// pistols and any other type use the bottom-left 128 cell. The material follows
			/// through OnTextureChanged.
			/// </summary>
			public void ReplaceWeaponTexture(V_Item.Type weaponType) {
				switch (weaponType) {
					case V_Item.Type.Rifle:
					case V_Item.Type.Rifle_2:
					case V_Item.Type.Rifle_3:
						if (rifleType == weaponType) return;
						break;
					case V_Item.Type.Pistol:
					case V_Item.Type.Pistol_2:
					case V_Item.Type.Pistol_3:
						if (pistolType == weaponType) return;
						break;
					case V_Item.Type.Shotgun:
					case V_Item.Type.Shotgun_2:
					case V_Item.Type.Shotgun_3:
						if (shotgunType == weaponType) return;
						break;
				}
				if (texture != null) {
					// Destroy frees the old texture; the material is pointed at the new one
					// through OnTextureChanged once rebuilding is done.
					UnityEngine.Object.Destroy(texture);
					texture = null;
				}

				texture = CreateTexture(false);
				switch (weaponType) {
					case V_Item.Type.Rifle:
					case V_Item.Type.Rifle_2:
					case V_Item.Type.Rifle_3:
						// Rifle
						texture.SetPixels(0, 0, 384, 128, black384x128);
						// Rifle rows run in reverse: Rifle reads row 2, Rifle_2 row 1 and Rifle_3
						// row 0 of the rifle sheet, drawn 384 wide from x 128.
						switch (weaponType) {
							case V_Item.Type.Rifle: texture.SetPixels(128, 0, 384, 128, Assets.i.t_RifleSpriteSheet.GetPixels(0 * 384, 2 * 128, 384, 128)); break;
							case V_Item.Type.Rifle_2: texture.SetPixels(128, 0, 384, 128, Assets.i.t_RifleSpriteSheet.GetPixels(0 * 384, 1 * 128, 384, 128)); break;
							case V_Item.Type.Rifle_3: texture.SetPixels(128, 0, 384, 128, Assets.i.t_RifleSpriteSheet.GetPixels(0 * 384, 0 * 128, 384, 128)); break;
						}
						break;
					case V_Item.Type.Pistol:
					case V_Item.Type.Pistol_2:
					case V_Item.Type.Pistol_3:
					// Default shares the pistol branch, so any other item type is drawn as a plain
					// pistol.
					default:
						// Pistol
						texture.SetPixels(0, 0, 128, 128, black128x128);
						switch (weaponType) {
							default:
							case V_Item.Type.Pistol: texture.SetPixels(0, 0, 128, 128, Assets.i.t_PistolSpriteSheet.GetPixels(0 * 128, 0 * 128, 128, 128)); break;
							case V_Item.Type.Pistol_2: texture.SetPixels(0, 0, 128, 128, Assets.i.t_PistolSpriteSheet.GetPixels(0 * 128, 1 * 128, 128, 128)); break;
							case V_Item.Type.Pistol_3: texture.SetPixels(0, 0, 128, 128, Assets.i.t_PistolSpriteSheet.GetPixels(0 * 128, 2 * 128, 128, 128)); break;
						}
						break;
					case V_Item.Type.Shotgun:
					case V_Item.Type.Shotgun_2:
					case V_Item.Type.Shotgun_3:
						// Shotgun
						texture.SetPixels(0, 0, 384, 128, black384x128);
						// Shotgun art is 256 by 128 and drawn at x 256, y 128, above the strip
						// erased just before.
						switch (weaponType) {
							case V_Item.Type.Shotgun: texture.SetPixels(256, 128, 256, 128, Assets.i.t_ShotgunSpriteSheet.GetPixels(0 * 256, 0 * 128, 256, 128)); break;
							case V_Item.Type.Shotgun_2: texture.SetPixels(256, 128, 256, 128, Assets.i.t_ShotgunSpriteSheet.GetPixels(0 * 256, 1 * 128, 256, 128)); break;
							case V_Item.Type.Shotgun_3: texture.SetPixels(256, 128, 256, 128, Assets.i.t_ShotgunSpriteSheet.GetPixels(0 * 256, 2 * 128, 256, 128)); break;
						}
						break;
				}
				// Uploads the weapon pixels before the bilinear scale to 256 and the compression
				// that follow.
				texture.Apply();
				// Scale to 256x256
				TextureScale.Bilinear(texture, 256, 256);
				// Gpu compression

				texture.Compress(false);

				// Fire Event
				OnTextureChanged?.Invoke(this, EventArgs.Empty);
			}


		}



	}


}
