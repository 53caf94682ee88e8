/*
 * Adapters that tie a ninja or worker data object to its on-map logic object, plus the static
 * game-wide tables and counters for population, time, resources and building stats. Each adapter
 * subscribes to the static raid start and end events when it is built; on start it sends its unit
 * to hide or man a tower, and on end it returns the unit to normal work, waiting for a damaged
 * house to be repaired first. Orders such as training, inspiring or missions update the data
 * object's state at once and finish the rest when the logic object arrives at its destination.
 * Building cost, limits and population cap are recomputed from the live building list on every
 * call, with construction areas counted toward the type they are building.
 */
using UnityEngine;

public static partial class NinjaTycoon {
	
	public class INinja_Class : INinja {

		/// <summary>
		/// Data side of the ninja; its state methods decide which branches the raid handlers take.
		/// </summary>
		private Ninja ninja;
		/// <summary>
		/// Scene side of the ninja, which handles movement, animation state and destruction of the
		/// parent object.
		/// </summary>
		private V_ObjectLogic_NinjaTycoon_Ninja logicNinja;

		public INinja_Class(Ninja ninja, V_ObjectLogic_NinjaTycoon_Ninja logicNinja) {
			this.ninja = ninja;
			this.logicNinja = logicNinja;

			// The static raid events hold a reference to this instance until the handlers are
			// removed, which only Fire, SecureRegion and SendToReinforcements do.
			Raid.OnRaidStart += Raid_OnRaidStart;
			Raid.OnRaidEnd += Raid_OnRaidEnd;
		}

		private void Raid_OnRaidEnd(object sender, System.EventArgs e) {
			// Stopped Raiding
			// Go back to house

			// Go back to house, but first check if house is destroyed
			V_ObjectInfo_NinjaTycoon_Building buildingHouseNinja = ninja.house;
			// ninja.house is dereferenced directly, so a ninja must have a house assigned by the
			// time a raid ends.
			if (buildingHouseNinja.NeedsRepairs()) {
				// House has been hit
				logicNinja.StopRaiding();
				
				// The test is handed over together with the house's subscribe/unsubscribe pair so
				// it can be rerun as the repair state changes; the ninja stays put until a run
				// finds the house repaired.
				MyUtils.SubUnsubOnTestAction(
					() => {
						if (buildingHouseNinja.NeedsRepairs()) {
							// House still needs repairs, keep waiting
							return false;
						} else {
							// House repaired, go inside
							StopHiding();
							return true;
						}
					},
					buildingHouseNinja.OnNeedsRepairsChanged_SubUnsub
				);
			} else {
				// House is fine
				StopHiding();
			}
		}

		private void StopHiding() {
			// Acts only while the ninja is in a raid state, so a ninja that was training,
			// inspiring or on a mission when the raid ended is left alone.
			if (ninja.IsRaidState()) {
				// Hiding
				V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Tower tower = V_ObjectInfo_NinjaTycoon_Building.GetTowerWithNinja(ninja);
				if (tower != null) {
					// Frees the tower seat so that GetEmptyTower can hand it out again in the next
					// raid.
					tower.ClearNinja();
				}
				// The data state is reset before the logic object so both agree the ninja is idle.
				ninja.SetState_Idle();
				logicNinja.SetIdle();
			}
		}

		public void SetIdle() {
			logicNinja.SetIdle();
		}

		private void Raid_OnRaidStart(object sender, System.EventArgs e) {
			// Training is stopped first so that, if this leaves the ninja idle, the idle branch
			// below handles the ninja in the same call.
			if (ninja.IsTraining()) {
				// Training
				if (ninja.GetActiveActivity() is Ninja.NinjaActivity.Training) {
					// The is-check above makes this as-cast non-null; only the trainer can be
					// null.
					Ninja.NinjaActivity.Training activityTraining = ninja.GetActiveActivity() as Ninja.NinjaActivity.Training;
					if (activityTraining.skillTrainer != null) {
						activityTraining.skillTrainer.StopTraining();
					}
				}
			}
			
			// Ninjas that are busy with anything else, such as a mission or inspiring, are not
			// moved when a raid starts.
			if (ninja.IsIdle()) {
				// Idle
				V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Tower emptyTower = V_ObjectInfo_NinjaTycoon_Building.GetEmptyTower();

				if (emptyTower != null) {
					// Has assigned tower
					emptyTower.SetNinja(ninja);
					ninja.SetState_Raid_Tower();
					logicNinja.MoveTo(emptyTower.infoBuilding.GetEntryPosition(), emptyTower.infoBuilding);
				} else {
					// No tower available
					ninja.SetState_Raid_Hide();

					// Just hide in house
					V_ObjectInfo_NinjaTycoon_Building houseNinja = V_ObjectInfo_NinjaTycoon_Building.GetHouseNinja(ninja);
					// Without a house the ninja is still set to the hide state but is given no
					// move order.
					if (houseNinja != null) {
						// Should have house, but just making sure
						logicNinja.MoveTo(houseNinja.vObject.GetPosition(), V_ObjectLogic_NinjaTycoon_Ninja.State.Hide);
					}
				}
			}
		}

		public void GoToMissionPosition() {
			// Moves to the same fixed point used by missions and departures, with an empty arrival
			// callback.
			logicNinja.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Ninja.State.Mission, () => {});
		}

		public void BeginMission(Mission mission, System.Action OnBeginMission) {
			// The data object enters the mission before the walk starts; OnBeginMission runs only
			// once the ninja arrives.
			ninja.BeginMission(mission);
			logicNinja.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Ninja.State.Mission, () => {
				OnBeginMission();
			});
		}
		public void FinishMission() {
			logicNinja.SetIdle();
			// Logic goes idle before the data object finishes the mission.
			ninja.FinishMission();
		}

		public void SetInspiring(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire inspireBuilding) {
			// Cancels any path in progress so the new move order replaces it.
			StopMoving();
			// The state is set to Inspiring straight away, but ninja.SetInspiring is only called
			// on arrival at the building's entry.
			ninja.SetState_Inspiring();
			logicNinja.MoveTo(inspireBuilding.infoBuilding.GetEntryPosition(), inspireBuilding.infoBuilding, null, () => {
				// Runs on arrival, so an order interrupted before then never links the ninja to
				// the building.
				ninja.SetInspiring(inspireBuilding);
			});
		}

		public void StopInspiring() {
			logicNinja.StopMoving();
			logicNinja.SetIdle();
			// Movement is halted and logic set idle before the data object leaves the inspiring
			// state, matching StopTraining.
			ninja.StopInspiring();
		}

		public void BeginTraining(SkillTrainer skillTrainer, SkillTraining skillTraining, System.Action OnBeginTraining) {
			StopMoving();
			// As with inspiring, the state changes now while BeginTraining on the data object and
			// the caller's callback wait for arrival.
			ninja.SetState_Training();
			logicNinja.MoveTo(skillTrainer.infoBuilding.GetEntryPosition(), skillTrainer.infoBuilding, skillTraining, () => {
				// The data object is linked to the trainer first, then OnBeginTraining runs.
				ninja.BeginTraining(skillTrainer, skillTraining);
				OnBeginTraining();
			});
		}
		public void StopTraining() {
			logicNinja.StopMoving();
			logicNinja.SetIdle();
			ninja.StopTraining();
		}

		public void StopMoving() {
			logicNinja.StopMoving();
		}

		public void Fire() {
			// The ninja walks to the fixed point and its parent object is destroyed on arrival.
			ninja.Fire();
			logicNinja.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Ninja.State.Idle, () => {
				logicNinja.DestroyParent();
			});
			// Raid handlers are removed right away, so a raid that starts during the walk does not
			// redirect a departing ninja.
			Raid.OnRaidStart -= Raid_OnRaidStart;
			Raid.OnRaidEnd -= Raid_OnRaidEnd;
		}

		public void SecureRegion(Regions.Single region) {
			// Same departure pattern as Fire, with the data state set to Region; the region
			// argument is not used here.
			ninja.SetState_Region();
			logicNinja.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Ninja.State.Idle, () => {
				logicNinja.DestroyParent();
			});
			Raid.OnRaidStart -= Raid_OnRaidStart;
			Raid.OnRaidEnd -= Raid_OnRaidEnd;
		}

		public void SendToReinforcements() {
			// Same departure pattern as Fire, with the data state set to Reinforcements.
			ninja.SetState_Reinforcements();
			logicNinja.MoveTo(new Vector3(500, -30), V_ObjectLogic_NinjaTycoon_Ninja.State.Idle, () => {
				logicNinja.DestroyParent();
			});
			Raid.OnRaidStart -= Raid_OnRaidStart;
			Raid.OnRaidEnd -= Raid_OnRaidEnd;
		}

		public bool IsDoingBuildingAnimation(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
			return logicNinja.IsDoingBuildingAnimation(infoBuilding);
		}
		public V_ObjectLogic_NinjaTycoon_Ninja GetLogicNinja() {
			return logicNinja;
		}

		public void TeleportTo(Vector3 position) {
			logicNinja.TeleportTo(position);
		}
		/// <summary>
		/// Reads the position from the parent object that the logic object moves.
		/// </summary>
		public Vector3 GetPosition() => logicNinja.parentObject.GetPosition();

		public void GoToHospital(V_ObjectInfo_NinjaTycoon_Building infoBuilding) {
			// Only a move order; the ninja's data state is not changed here, and nothing extra
			// runs on arrival.
			logicNinja.MoveTo(infoBuilding.GetEntryPosition(), infoBuilding, null, () => {});
		}
	}

	public partial class IWorker_Class : IWorker {

		/// <summary>
		/// Data side of the worker; its house and activity building drive the raid handlers.
		/// </summary>
		private Worker worker;
		private V_ObjectLogic_NinjaTycoon_Worker logicWorker;

		public IWorker_Class(Worker worker, V_ObjectLogic_NinjaTycoon_Worker logicWorker) {
			this.worker = worker;
			this.logicWorker = logicWorker;

			// Like the ninja adapter, these static subscriptions keep this instance referenced for
			// as long as they stay attached.
			Raid.OnRaidStart += Raid_OnRaidStart;
			Raid.OnRaidEnd += Raid_OnRaidEnd;
		}
		
		private void Raid_OnRaidEnd(object sender, System.EventArgs e) {
			// Stopped Raiding
			// Go back to activity building

			// First check if house is destroyed
			V_ObjectInfo_NinjaTycoon_Building buildingHouseWorker = worker.house;
			// Unlike the ninja path, the logic object gets no stop call while the worker waits for
			// repairs.
			if (buildingHouseWorker.NeedsRepairs()) {
				// House has been hit
				MyUtils.SubUnsubOnTestAction(
					() => {
						if (buildingHouseWorker.NeedsRepairs()) {
							// House still needs repairs, keep waiting
							return false;
						} else {
							// House repaired, stop hiding
							StopHiding();
							return true;
						}
					},
					buildingHouseWorker.OnNeedsRepairsChanged_SubUnsub
				);
			} else {
				// House is fine
				StopHiding();
			}
		}
		
		private void StopHiding() {
			// A null activity building means the worker has no job, so it is just set idle.
			V_ObjectInfo_NinjaTycoon_Building activityBuilding = worker.GetActivityBuilding();

			if (activityBuilding != null) {
				// Go to activity building
				MoveToActivityBuilding(activityBuilding);
			} else {
				// No building assigned
				logicWorker.SetIdle();
			}
		}

		private void Raid_OnRaidStart(object sender, System.EventArgs e) {
			// Hide
			V_ObjectInfo_NinjaTycoon_Building houseWorker = worker.house;
			if (houseWorker != null) {
				// The hide point is the house entry shifted 30 units up on the y axis.
				logicWorker.MoveTo(houseWorker.GetEntryPosition() + new Vector3(0, 30), V_ObjectLogic_NinjaTycoon_Worker.State.Hide);
			} else {
				// A worker with no house cannot hide, so the raid start fails loudly instead of
				// leaving the worker in place.
				throw new System.Exception("Worker has no house!");
			}
		}

		public void SetActivityBuilding(V_ObjectInfo_NinjaTycoon_Building building) {
			// The move is ordered before the data object records the building.
			MoveToActivityBuilding(building);
			worker.SetActivityBuilding(building);
		}

		private void MoveToActivityBuilding(V_ObjectInfo_NinjaTycoon_Building building) {
			// A Builders Hut sends its workers to the current construction area if one exists,
			// otherwise to the hut itself.
			if (building.buildingType == NinjaTycoon.BuildingType.BuildersHut) {
				// Builders Hut
				// Check active build area first
				V_ObjectInfo_NinjaTycoon_Building.SubBuilding.BuildersHut buildersHut = building.subBuilding as V_ObjectInfo_NinjaTycoon_Building.SubBuilding.BuildersHut;
				if (buildersHut.HasActiveConstructionArea()) {
					// Has an active contruction area
					V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea constructionArea = buildersHut.GetActiveConstructionArea();
					// The hut's arrival callback is passed along so the hut is told when this
					// worker reaches the site.
					BuildConstructionArea(constructionArea, buildersHut.OnWorkerArrivedAtConstructionArea);
				} else {
					GoToActivityBuilding(building);
				}
			} else {
				// Regular building
				GoToActivityBuilding(building);
			}
		}
	}


	#region Amounts - Workers, Ninja, Time

	// Events
	public static event System.EventHandler OnPopCapCalculated;
	/// <summary>
	/// Raised by time code that is not in this class; a sub/unsub wrapper is built for it below.
	/// </summary>
	public static event System.EventHandler OnTimeStateChanged;
	public static event System.EventHandler OnNewMonth;

	/// <summary>
	/// Raised with OnResourceAddedEventArgs, which carry the type and the amount added.
	/// </summary>
	public static event System.EventHandler OnResourceAdded;
	/// <summary>
	/// Raised with empty arguments, so listeners learn nothing of which resource or how much was
	/// removed.
	/// </summary>
	public static event System.EventHandler OnResourceRemoved;



	/// <summary>
	/// Wraps add and remove of two static events into handler objects that helpers can subscribe
	/// and unsubscribe through, as the raid-end code does with a house's repair event.
	/// </summary>
	private static void InitSubUnsub_Static() {
		OnPopCapCalculated_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
			h => OnPopCapCalculated += h,
			h => OnPopCapCalculated -= h
		);

		OnTimeStateChanged_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(
			h => OnTimeStateChanged += h,
			h => OnTimeStateChanged -= h
		);
	}

	public static int GetYear() {
		// Map levels other than Level_2 and Level_3 fall back to the Level 1 base year.
		int yearBase = MapLevel.mapLevel switch {
			MapLevel.Type.Level_2 => YEAR_BASE_LEVEL2,
			MapLevel.Type.Level_3 => YEAR_BASE_LEVEL3,
			_ => YEAR_BASE_LEVEL1
		};
		// Ticks become whole months, then whole years; for example with 10 ticks per month and 12
		// months per year, time 250 gives 25 months and 2 years, so the result is the base year
		// plus 2.
		return yearBase + Mathf.FloorToInt(Mathf.FloorToInt(TimeTickSystem.GetTime() / TICKS_PER_MONTH) / MONTHS_PER_YEAR);
	}

	/// <summary>
	/// Formats as month, a dash, then year.
	/// </summary>
	public static string GetDate() => GetMonth() + "-" + GetYear();

	public static string GetMonthString(int month) => MyUtils.GetMonthName(month);
	public static string GetMonthStringShort(int month) => MyUtils.GetMonthNameShort(month);


	private static void TryAutoAssignWorker(Worker worker) {
		// Takes the first building in list order that needs a worker, so a worker is assigned to
		// at most one building per call.
		foreach (V_ObjectInfo_NinjaTycoon_Building building in V_ObjectInfo_NinjaTycoon_Building.instanceList) {
			if (building.NeedsWorker()) {
				// Needs Worker
				building.AddWorker(worker);
				worker.iWorker.SetActivityBuilding(building);
				break;
			}
		}
	}

	private static void TryAutoAssignAllIdleWorkers() {
		foreach (Worker worker in Worker.GetIdleWorkerList()) {
			// Each entry is checked for idleness again before assignment.
			if (worker.IsIdle()) {
				TryAutoAssignWorker(worker);
			}
		}
	}

	public static void TryAutoAssignWorkerToBuilding(V_ObjectInfo_NinjaTycoon_Building building) {
		foreach (Worker worker in Worker.GetIdleWorkerList()) {
			// Stops as soon as the building is full, leaving the remaining idle workers
			// unassigned.
			if (!building.NeedsWorker()) break;
			if (!worker.IsIdle()) continue;
			building.AddWorker(worker);
			worker.iWorker.SetActivityBuilding(building);
		}
	}

	/// <summary>
	/// Cap is rebuilt from scratch each call: each ninja house adds 1 ninja slot and each worker
	/// house adds 3 worker slots, so 2 worker houses and 3 ninja houses give caps of 6 and 3.
	/// </summary>
	public static void CalcPopCap() {
		int popCapWorker = 0;
		int popCapNinja = 0;
		foreach (V_ObjectInfo_NinjaTycoon_Building building in V_ObjectInfo_NinjaTycoon_Building.instanceList) {
			// Only finished buildings count; a construction area building a house adds nothing
			// until it is done.
			if (building.buildingType == BuildingType.HouseNinja) {
				popCapNinja += 1;
			}
			if (building.buildingType == BuildingType.HouseWorker) {
				popCapWorker += 3;
			}
		}
		NinjaTycoon.popCapWorker = popCapWorker;
		NinjaTycoon.popCapNinja = popCapNinja;
		
		// Fired after both static caps are updated, so listeners read matching values.
		OnPopCapCalculated?.Invoke(null, System.EventArgs.Empty);
	}

	public static int GetBuildingAmount(BuildingType buildingType) {
		// A null list means no level is loaded, and the count is 0.
		if (V_ObjectInfo_NinjaTycoon_Building.instanceList == null) return 0;
		int buildingAmount = 0;
		foreach (V_ObjectInfo_NinjaTycoon_Building building in V_ObjectInfo_NinjaTycoon_Building.instanceList) {
			if (building.buildingType == buildingType) {
				buildingAmount++;
			}
		}
		return buildingAmount;
	}
	/// <summary>
	/// Counts finished buildings of the type plus construction areas building that type; 2 gold
	/// mines and 1 area building a gold mine give 3.
	/// </summary>
	private static int GetBuildingAmountIncludingConstructionAreas(BuildingType buildingType) {
		if (V_ObjectInfo_NinjaTycoon_Building.instanceList != null) {
			// Only return amount when loaded game
			int buildingAmount = GetBuildingAmount(buildingType);
			// Search for ConstructionAreas
			foreach (V_ObjectInfo_NinjaTycoon_Building building in V_ObjectInfo_NinjaTycoon_Building.instanceList) {
				if (building.buildingType == BuildingType.ConstructionArea) {
					// Found Construction Area
					V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea constructionArea = building.subBuilding as V_ObjectInfo_NinjaTycoon_Building.SubBuilding.ConstructionArea;
					if (constructionArea.GetConstructingBuildingType() == buildingType) {
						// Is Building the searched building
						buildingAmount++;
					}
				}
			}
			return buildingAmount;
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Counts only the ninjas in the current level, while the worker count uses the whole worker
	/// instance list.
	/// </summary>
	public static int GetAmountNinja() => Ninja.GetNinjaListInLevel().Count;
	public static int GetAmountWorker() => Worker.instanceList.Count;
	public static int GetAmountWorkerIdle() => Worker.GetIdleWorkerCount();

	/// <summary>
	/// Values from the last CalcPopCap call, 0 until it has run.
	/// </summary>
	public static int GetAmountMaxNinja() => popCapNinja;
	public static int GetAmountMaxWorker() => popCapWorker;

	#endregion


	#region Resources

	public static readonly Color playerColor = MyUtils.GetColorFromString("226EC7FF");
	public static readonly Color ninjaColor = MyUtils.GetColorFromString("DF5A29FF");
	public static readonly Color workerColor = MyUtils.GetColorFromString("629DC7FF");
	
	/// <summary>
	/// Each getter reads the stored amount for one resource type from resourceDic.
	/// </summary>
	public static int GetResource_Gold() => resourceDic[Resource.Type.Gold].amount;
	public static int GetResource_Wood() => resourceDic[Resource.Type.Wood].amount;
	public static int GetResource_Stone() => resourceDic[Resource.Type.Stone].amount;
	public static int GetResource_Iron() => resourceDic[Resource.Type.Iron].amount;
	public static int GetResource_Diamond() => resourceDic[Resource.Type.Diamond].amount;

	/// <summary>
	/// Passes the per-type overload to the ResourceAmount as a callback, so each amount it holds
	/// goes through the path that raises OnResourceAdded.
	/// </summary>
	public static void AddResource(ResourceAmount resourceAmount) => resourceAmount.AddResource(AddResource);
	public static void AddResource(Resource.Type resourceType, int amount) {
		resourceDic[resourceType].Add(amount);
		OnResourceAdded?.Invoke(null, new OnResourceAddedEventArgs {
			type = resourceType,
			amount = amount,
		});
	}
	/// <summary>
	/// Same callback pattern as AddResource, through the per-type removal path.
	/// </summary>
	public static void RemoveResource(ResourceAmount resourceAmount) => resourceAmount.RemoveResource(RemoveResource);
	public static void RemoveResource(Resource.Type resourceType, int amount) {
		resourceDic[resourceType].Remove(amount);
		OnResourceRemoved?.Invoke(null, System.EventArgs.Empty);
	}
	public static bool TryRemoveResource(Resource.Type resourceType, int amount) {
		// The stock is checked before removal; on false nothing is removed and no event fires.
		if (resourceDic[resourceType].HasAmount(amount)) {
			// Has that much of the resource
			RemoveResource(resourceType, amount);
			return true;
		} else {
			// Not enough of the resource
			return false;
		}
	}
	public static bool TrySpendResource(ResourceAmount resourceAmount) => resourceAmount.TrySpendResource();
	public static bool CanSpendResource(ResourceAmount resourceAmount) => resourceAmount.CanSpendResource();

	#endregion



	#region Building Stats

	/// <summary>
	/// Types without a localized key fall back to the enum name.
	/// </summary>
	public static string GetBuildingTypeString(BuildingType buildingType) => buildingType switch {
		BuildingType.GoldMine               => Localization.GetString(Localization.Key.GoldMine),
		BuildingType.HouseWorker            => Localization.GetString(Localization.Key.HouseWorker),
		BuildingType.HouseNinja             => Localization.GetString(Localization.Key.HouseNinja),
		BuildingType.WoodGenerator          => Localization.GetString(Localization.Key.WoodGenerator),
		BuildingType.TrainingField          => Localization.GetString(Localization.Key.TrainingField),
		BuildingType.HarvestStone           => Localization.GetString(Localization.Key.HarvestStone),
		BuildingType.HarvestIron            => Localization.GetString(Localization.Key.HarvestIron),
		BuildingType.Library                => Localization.GetString(Localization.Key.Library),
		BuildingType.Blacksmith             => Localization.GetString(Localization.Key.Blacksmith),
		BuildingType.Inspire                => Localization.GetString(Localization.Key.Inspire),
		BuildingType.Hospital               => Localization.GetString(Localization.Key.Hospital),
		BuildingType.Tower                  => Localization.GetString(Localization.Key.Tower),
		BuildingType.BuildersHut            => Localization.GetString(Localization.Key.BuildersHut),
		BuildingType.ConstructionArea       => Localization.GetString(Localization.Key.ConstructionArea),
		BuildingType.SpecialTrainingField    => Localization.GetString(Localization.Key.SpecialTrainingField),
		_                                   => string.Empty + buildingType,
	};

	/// <summary>
	/// Types not listed, ConstructionArea among them, default to 100.
	/// </summary>
	public static int GetBuildingConstructionTime(BuildingType buildingType) => buildingType switch {
		BuildingType.GoldMine               => 100,
		BuildingType.HouseWorker            => 150,
		BuildingType.HouseNinja             => 100,
		BuildingType.WoodGenerator          => 100,
		BuildingType.TrainingField          => 200,
		BuildingType.HarvestStone           => 200,
		BuildingType.HarvestIron            => 200,
		BuildingType.Library                => 200,
		BuildingType.Blacksmith             => 300,
		BuildingType.Inspire                => 400,
		BuildingType.Hospital               => 400,
		BuildingType.Tower                  => 200,
		BuildingType.BuildersHut            => 400,
		BuildingType.SpecialTrainingField    => 400,
		_                                   => 100,
	};

	/// <summary>
	/// Footprint in build quadrants; ConstructionArea is 0 by 0 and unlisted types are 1 by 1.
	/// </summary>
	public static MyUtils.PosXY_Int GetBuildingQuadrantSize(BuildingType buildingType) => buildingType switch {
		BuildingType.GoldMine               => new MyUtils.PosXY_Int(4, 4),
		BuildingType.HarvestStone           => new MyUtils.PosXY_Int(4, 4),
		BuildingType.HarvestIron            => new MyUtils.PosXY_Int(4, 4),
		BuildingType.WoodGenerator          => new MyUtils.PosXY_Int(3, 4),
		BuildingType.HouseWorker            => new MyUtils.PosXY_Int(3, 3),
		BuildingType.HouseNinja             => new MyUtils.PosXY_Int(3, 3),
		BuildingType.TrainingField          => new MyUtils.PosXY_Int(4, 4),
		BuildingType.SpecialTrainingField    => new MyUtils.PosXY_Int(4, 5),
		BuildingType.Library                => new MyUtils.PosXY_Int(4, 4),
		BuildingType.Blacksmith             => new MyUtils.PosXY_Int(3, 3),
		BuildingType.Inspire                => new MyUtils.PosXY_Int(4, 4),
		BuildingType.Hospital               => new MyUtils.PosXY_Int(3, 3),
		BuildingType.Tower                  => new MyUtils.PosXY_Int(2, 2),
		BuildingType.BuildersHut            => new MyUtils.PosXY_Int(2, 2),
		BuildingType.ConstructionArea       => new MyUtils.PosXY_Int(0, 0),
		_                                   => new MyUtils.PosXY_Int(1, 1),
	};

	/// <summary>
	/// Returns the centre of the footprint: the corner offset plus half its size; a 4 by 4 building
	/// at quadrant (2, 3) lands at (4q, 5q), where q is BuildQuadrantSystem.quadrantSize.
	/// </summary>
	public static Vector3 GetBuildingBuildPosition(BuildingType buildingType, MyUtils.PosXY_Int posXY) {
		MyUtils.PosXY_Int quadrantSize = GetBuildingQuadrantSize(buildingType);
		return new Vector3(
			posXY.x * BuildQuadrantSystem.quadrantSize + (quadrantSize.x * BuildQuadrantSystem.quadrantSize) / 2f,
			posXY.y * BuildQuadrantSystem.quadrantSize + (quadrantSize.y * BuildQuadrantSystem.quadrantSize) / 2f
		);
	}

	public static ResourceAmount GetBuildingCost(BuildingType buildingType) {
		ResourceAmount resourceAmount = GetBuildingCostBase(buildingType);
		// The base cost is reduced by itself scaled by the CheaperCosts bonus effect.
		resourceAmount -= resourceAmount * V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.GetBonusEffect(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.Bonus.CheaperCosts);
		return resourceAmount;
	}

	/// <summary>
	/// Most costs grow with the count from GetBuildingAmountIncludingConstructionAreas, so
	/// buildings still under construction raise the price; with 3 existing or planned gold mines
	/// the next costs 20 + 30 * 3 = 110 wood.
	/// </summary>
	public static ResourceAmount GetBuildingCostBase(BuildingType buildingType) => buildingType switch {
		BuildingType.GoldMine               => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 20 + 30 * GetBuildingAmountIncludingConstructionAreas(buildingType),
											},
		BuildingType.WoodGenerator          => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 30 + 20 * GetBuildingAmountIncludingConstructionAreas(buildingType),
											},
		BuildingType.TrainingField          => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 100 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType),
											},
		BuildingType.HouseWorker            => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 30 + 25 * GetBuildingAmountIncludingConstructionAreas(buildingType),
											},
		BuildingType.HouseNinja             => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 70 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType),
											},
		BuildingType.HarvestStone           => new ResourceAmount(Resource.Type.Wood,  100 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
		BuildingType.HarvestIron            => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
												new ResourceAmount(Resource.Type.Stone, 30 + 15 * GetBuildingAmountIncludingConstructionAreas(buildingType))
											),
		BuildingType.Library                => new ResourceAmount {
												resourceType = Resource.Type.Wood,
												amount = 200,
											},
		BuildingType.SpecialTrainingField    => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  300 + 300 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
												new ResourceAmount(Resource.Type.Stone, 200 + 200 * GetBuildingAmountIncludingConstructionAreas(buildingType))
											),
		BuildingType.Blacksmith             => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100 + 100 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
												new ResourceAmount(Resource.Type.Stone, 30 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType))
											),
		BuildingType.Inspire                => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100),
												new ResourceAmount(Resource.Type.Stone, 30)
											),
		BuildingType.Hospital               => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100 + 50 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
												new ResourceAmount(Resource.Type.Stone, 30 + 10 * GetBuildingAmountIncludingConstructionAreas(buildingType))
											),
		BuildingType.Tower                  => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100 * GetBuildingAmountIncludingConstructionAreas(buildingType)),
												new ResourceAmount(Resource.Type.Stone, 15 * GetBuildingAmountIncludingConstructionAreas(buildingType))
											),
		BuildingType.BuildersHut            => new ResourceAmount(
												new ResourceAmount(Resource.Type.Wood,  100),
												new ResourceAmount(Resource.Type.Stone, 50)
											),
		_                                   => default(ResourceAmount),
	};

	/// <summary>
	/// Housing, towers, construction areas and unlisted types take no workers; every other listed
	/// type needs at least one.
	/// </summary>
	public static MyUtils.MinMax GetBuildingWorkerMinMax(BuildingType buildingType) => buildingType switch {
		BuildingType.GoldMine               => new MyUtils.MinMax(1, 1),
		BuildingType.WoodGenerator          => new MyUtils.MinMax(1, 1),
		BuildingType.TrainingField          => new MyUtils.MinMax(1, 2),
		BuildingType.SpecialTrainingField    => new MyUtils.MinMax(1, 5),
		BuildingType.HarvestStone           => new MyUtils.MinMax(1, 2),
		BuildingType.HarvestIron            => new MyUtils.MinMax(1, 2),
		BuildingType.Library                => new MyUtils.MinMax(1, 3),
		BuildingType.Blacksmith             => new MyUtils.MinMax(1, 3),
		BuildingType.Inspire                => new MyUtils.MinMax(1, 4),
		BuildingType.Hospital               => new MyUtils.MinMax(1, 3),
		BuildingType.BuildersHut            => new MyUtils.MinMax(1, 3),
		BuildingType.HouseWorker            => new MyUtils.MinMax(0, 0),
		BuildingType.Tower                  => new MyUtils.MinMax(0, 0),
		BuildingType.ConstructionArea       => new MyUtils.MinMax(0, 0),
		_                                   => new MyUtils.MinMax(0, 0),
	};

	/// <summary>
	/// Limits include buildings under construction: ninja houses cap at 10 and only one Inspire
	/// building may exist; other types have no limit here.
	/// </summary>
	public static bool CanBuild(BuildingType buildingType) => buildingType switch {
		BuildingType.HouseNinja             => GetBuildingAmountIncludingConstructionAreas(buildingType) < 10,
		BuildingType.Inspire                => GetBuildingAmountIncludingConstructionAreas(buildingType) < 1,
		_                                   => true,
	};

	#endregion
}
