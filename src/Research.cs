/*
 * Tracks which research topics the player has unlocked, defines each topic's cost, duration,
 * display text and prerequisites, and runs timed progress toward an unlock. Init, or Init_Load,
 * which then loads a save string, must run before any query, because IsUnlocked, UnlockResearch
 * and Save all use the static unlockedList that Init creates. TypeInfo's static table feeds
 * CanUnlock and GetUnlockGoldCost. An Activity counts time ticks and passes its type to a
 * completion callback, and UnlockResearch records the type and raises OnResearchUnlocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
	public static class Research {
		/// <summary>
		/// Wraps subscribing to and unsubscribing from OnResearchUnlocked in one object; each Init
		/// rebuilds it and CleanUp sets it to null.
		/// </summary>
		public static MyUtils.EventHandlerClass.SubUnsubHandler OnResearchUnlocked_SubUnsub;

		public enum Type {	// KEEP IN THIS ORDER RIGHT HERE!
			Blacksmith,			Blacksmith_2,

			EquipTier2,			EquipTier3,

			TrainingField,		TrainingField_2,	TrainingField_3,
			SpecialTrainingField,	SpecialTrainingField_2,	SpecialTrainingField_3,

			HarvestStone,		HarvestIron,

			Inspire,			Hospital,			Hospital_2,
			BuildArea_1,		BuildArea_2,

			Tower,				Tower_2,

			ArcadeSpeed_1,		ArcadeSpeed_2,		ArcadeSpeed_3,		ArcadeSpeed_4,			// Only available on Arcade difficulty
		}


		static List<Type> unlockedList;

		public static event EventHandler OnResearchUnlocked;

		static void InitSubUnsub_Static() {
			OnResearchUnlocked_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(delegate (EventHandler h) { OnResearchUnlocked += h; }, delegate (EventHandler h) { OnResearchUnlocked -= h; });
		}

		/// <summary>
		/// Drops every OnResearchUnlocked subscriber and the unlocked list, so handlers from a
		/// previous session stop getting events and queries need Init again.
		/// </summary>
		public static void CleanUp() {
			OnResearchUnlocked_SubUnsub = null;
			OnResearchUnlocked = null;
			unlockedList = null;
		}

		/// <summary>
		/// Init builds the event wrapper and an empty list first, then Load replaces the list with
		/// the saved one.
		/// </summary>
		public static void Init_Load(string save) {
			CleanUp();
			Init();
			Load(save);
		}


		public static void Init() {
			CleanUp();
			InitSubUnsub_Static();
			unlockedList = new List<Type>();
		}


		/// <summary>
		/// The research type is passed as the event sender, so handlers read it by casting sender
		/// to Type. A repeated call adds a second copy, and IsUnlocked answers the same.
		/// </summary>
		public static void UnlockResearch(Type type) {
			unlockedList.Add(type);
			if (OnResearchUnlocked != null) OnResearchUnlocked(type, EventArgs.Empty);
		}

		public static Sprite GetSprite(Type type) {
			return TypeInfo.GetSprite(type);
		}


		/// <summary>
		/// Static data for each research type: gold cost, the number of progress ticks an Activity
		/// needs, display keys, and the prerequisite types that CanUnlock checks.
		/// </summary>
		public class TypeInfo {
			public int goldCost;
			public int progressTickMax;
			public Type[] requiredPreviousResearchTypeArr;
			/// <summary>
			/// When true, CanUnlock needs any one prerequisite; when false, it needs every one. No
			/// entry in typeInfoDic sets it, so all shown entries use the all-required rule.
			/// </summary>
			public bool requiredResearchOr = false;
			public Localization.Key localizationKey;
			public Localization.Key descriptionLocalizationKey;

			public TypeInfo(int goldCost, int progressTickMax, Localization.Key localizationKey, Localization.Key descriptionLocalizationKey, params Type[] requiredPreviousResearchTypeArr) {
				this.goldCost = goldCost;
				this.progressTickMax = progressTickMax;
				this.requiredPreviousResearchTypeArr = requiredPreviousResearchTypeArr;
				this.localizationKey = localizationKey;
				this.descriptionLocalizationKey = descriptionLocalizationKey;
			}

			public static Sprite GetSprite(Type type) {
				return NinjaTycoonInspectorContainer.i.GetResearchIcon(type);
			}
		
			/// <summary>
			/// The equipment tier entries share one localization key and pass the tier number as a
			/// format argument; every other type uses its description key alone.
			/// </summary>
			public static string GetDescriptionString(Type type) { 
				switch (type) {
					default: return Localization.GetString(typeInfoDic[type].descriptionLocalizationKey);
					case Type.EquipTier2: return Localization.GetString(typeInfoDic[type].descriptionLocalizationKey, "2");
					case Type.EquipTier3: return Localization.GetString(typeInfoDic[type].descriptionLocalizationKey, "3");
				}
			}

			/// <summary>
			/// Types that share a base key get a suffix. Arcade speed entries pass their multiplier
			/// rounded to one decimal, so 1.26 becomes 12.6, rounds to 13 and gives " x1.3".
			/// Upgrade levels append " 2" or " 3" to the plain name.
			/// </summary>
			public static string GetNameString(Type type) { 
				switch (type) {
					default: return Localization.GetString(typeInfoDic[type].localizationKey);
					case NinjaTycoon.Research.Type.ArcadeSpeed_1: return Localization.GetString(typeInfoDic[type].localizationKey, " x" + (Mathf.RoundToInt(NinjaTycoon.MapLevel.GetArcadeSpeedMultiplier(1) * 10f) / 10f));
					case NinjaTycoon.Research.Type.ArcadeSpeed_2: return Localization.GetString(typeInfoDic[type].localizationKey, " x" + (Mathf.RoundToInt(NinjaTycoon.MapLevel.GetArcadeSpeedMultiplier(2) * 10f) / 10f));
					case NinjaTycoon.Research.Type.ArcadeSpeed_3: return Localization.GetString(typeInfoDic[type].localizationKey, " x" + (Mathf.RoundToInt(NinjaTycoon.MapLevel.GetArcadeSpeedMultiplier(3) * 10f) / 10f));
					case NinjaTycoon.Research.Type.ArcadeSpeed_4: return Localization.GetString(typeInfoDic[type].localizationKey, " x" + (Mathf.RoundToInt(NinjaTycoon.MapLevel.GetArcadeSpeedMultiplier(4) * 10f) / 10f));

					case Type.EquipTier2: return Localization.GetString(typeInfoDic[type].localizationKey, "2");
					case Type.EquipTier3: return Localization.GetString(typeInfoDic[type].localizationKey, "3");

					case Type.Blacksmith_2:
					case Type.TrainingField_2:
					case Type.SpecialTrainingField_2:
					case Type.Hospital_2:
					case Type.BuildArea_2:
					case Type.Tower_2:
						return Localization.GetString(typeInfoDic[type].localizationKey) + " " + 2;
					case Type.TrainingField_3:
					case Type.SpecialTrainingField_3:
						return Localization.GetString(typeInfoDic[type].localizationKey) + " " + 3;
				}
			}

			public static TypeInfo GetTypeInfo(Type type) {
				return typeInfoDic[type];
			}

			/// <summary>
			/// Holds an entry for each of the 23 Type values, so indexer lookups never throw for a
			/// declared type. HarvestStone, TrainingField, BuildArea_1 and ArcadeSpeed_1 need
			/// nothing. Hospital_2 needs both Hospital and Inspire, and the training fields
			/// alternate: TrainingField_2 needs SpecialTrainingField, and SpecialTrainingField_2
			/// needs TrainingField_2.
			/// </summary>
			public static readonly Dictionary<Type, TypeInfo> typeInfoDic = new Dictionary<Type, TypeInfo>() {
				{ Type.Blacksmith, new TypeInfo(200, 250, Localization.Key.Blacksmith, Localization.Key.CraftsEquipmentThatIncreases, Type.HarvestStone) },
				{ Type.Blacksmith_2, new TypeInfo(YEAR_BASE_LEVEL1, YEAR_BASE_LEVEL1, Localization.Key.Blacksmith, Localization.Key.IncreasesSpeedOfBlacksmithCrafting, Type.EquipTier3) },
			
				{ Type.EquipTier2, new TypeInfo(500, 500, Localization.Key.EquipmentTier, Localization.Key.UnlocksCraftingEquipmentTier, Type.Blacksmith) },
				{ Type.EquipTier3, new TypeInfo(1000, 1000, Localization.Key.EquipmentTier, Localization.Key.UnlocksCraftingEquipmentTier,  Type.EquipTier2) },
				
				{ Type.BuildArea_1, new TypeInfo(300, 250, Localization.Key.BuildArea, Localization.Key.ExpandsBuildArea) },
				{ Type.BuildArea_2, new TypeInfo(1000, 500, Localization.Key.BuildArea, Localization.Key.ExpandsBuildArea,  Type.BuildArea_1) },

				{ Type.Hospital, new TypeInfo(300, 250, Localization.Key.Hospital, Localization.Key.SpeedsRecoveryOfInjuredNinjas, Type.HarvestStone) },
				{ Type.Hospital_2, new TypeInfo(1000, 750, Localization.Key.Hospital, Localization.Key.IncreasesSpeedOfHospital, Type.Hospital, Type.Inspire) },
				{ Type.Inspire, new TypeInfo(500, 500, Localization.Key.Skill_Inspire, Localization.Key.GrantsSeveralBonusesToTheWholeVillage, Type.Hospital) },

				{ Type.HarvestStone, new TypeInfo(100, 250, Localization.Key.HarvestStone, Localization.Key.GathersStone) },
				{ Type.HarvestIron, new TypeInfo(300, 500, Localization.Key.HarvestIron, Localization.Key.GathersIron, Type.HarvestStone) },

				{ Type.Tower, new TypeInfo(300, 250, Localization.Key.Tower, Localization.Key.AttacksRaiders, Type.HarvestStone) },
				{ Type.Tower_2, new TypeInfo(1000, YEAR_BASE_LEVEL1, Localization.Key.Tower, Localization.Key.TowerDealsMoreDamage,  Type.Tower) },

				{ Type.TrainingField, new TypeInfo(300, 500, Localization.Key.TrainingField, Localization.Key.TrainsNinjasWithoutSending) },
				{ Type.TrainingField_2, new TypeInfo(1000, YEAR_BASE_LEVEL1, Localization.Key.TrainingField, Localization.Key.IncreasesSpeedOfTraining,  Type.SpecialTrainingField) },
				{ Type.TrainingField_3, new TypeInfo(1800, 2000, Localization.Key.TrainingField, Localization.Key.IncreasesSpeedOfTraining, Type.SpecialTrainingField_2) },

				{ Type.SpecialTrainingField, new TypeInfo(600, 1000, Localization.Key.SpecialTrainingField, Localization.Key.TrainsNinjasInASpecialization, Type.TrainingField ) },
				{ Type.SpecialTrainingField_2, new TypeInfo(1300, 1000, Localization.Key.SpecialTrainingField, Localization.Key.IncreasesSpeedOfTraining,  Type.TrainingField_2) },
				{ Type.SpecialTrainingField_3, new TypeInfo(2500, 2500, Localization.Key.SpecialTrainingField, Localization.Key.IncreasesSpeedOfTraining, Type.TrainingField_3 ) },

				{ Type.ArcadeSpeed_1, new TypeInfo(300, 300, Localization.Key.GameSpeed, Localization.Key.IncreasesGameSpeed) },
				{ Type.ArcadeSpeed_2, new TypeInfo(600, 500, Localization.Key.GameSpeed, Localization.Key.IncreasesGameSpeed, Type.ArcadeSpeed_1) },
				{ Type.ArcadeSpeed_3, new TypeInfo(1200, 1000, Localization.Key.GameSpeed, Localization.Key.IncreasesGameSpeed, Type.ArcadeSpeed_2) },
				{ Type.ArcadeSpeed_4, new TypeInfo(3000, YEAR_BASE_LEVEL1, Localization.Key.GameSpeed, Localization.Key.IncreasesGameSpeed, Type.ArcadeSpeed_3) },
			};
		}



		/// <summary>
		/// One research in progress. It subscribes to the time tick when built and stays subscribed
		/// until DestroySelf runs. It calls DestroySelf itself when complete, but an abandoned
		/// Activity needs an explicit call.
		/// </summary>
		public class Activity {
			public event EventHandler OnProgressTick;

			enum State {
				Active,
				Inactive,
			}

			/// <summary>
			/// Defaults to Active, the first enum value; nothing shown changes it, so ticking
			/// depends only on CanProgressTick.
			/// </summary>
			State state;
			Type researchType;
			float progressTick;
			float progressTickIncrease;
			int progressTickMax;
			Action<Type> OnProgressComplete;
			Func<bool> CanProgressTick;

			public Activity(Type researchType, int progressTickMax, float productivity, Func<bool> CanProgressTick, Action<Type> OnProgressComplete) {
				this.researchType = researchType;
				this.CanProgressTick = CanProgressTick;
				this.progressTickMax = progressTickMax;
				SetProductivity(productivity);
				this.OnProgressComplete = OnProgressComplete;
				TimeTickSystem.OnTimeTick += OnTimeTick;
			}

			public Type GetResearchType() {
				return researchType;
			}

			public float GetProgress() {
				return progressTick / progressTickMax;
			}

    		public void SetCurrentProgressTick(float progressTick) {
    			this.progressTick = progressTick;
    		}

			public void SetProductivity(float productivity) {
				progressTickIncrease = 1f * productivity;
			}

			/// <summary>
			/// Progress past the maximum is kept. With a maximum of 250 and productivity 1.5, tick
			/// 167 reaches 250.5 and completes with 0.5 left. Listeners get a final progress event,
			/// and the activity unsubscribes before the callback runs, so it never ticks again.
			/// </summary>
			void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
				if (state == State.Inactive || !CanProgressTick()) return;
				progressTick += progressTickIncrease;
				if (progressTick >= progressTickMax) {
					// Research unlocked
					progressTick -= progressTickMax;
					if (OnProgressTick != null) OnProgressTick(this, EventArgs.Empty);
					DestroySelf();
					OnProgressComplete(researchType);
				} else {
					if (OnProgressTick != null) OnProgressTick(this, EventArgs.Empty);
				}
			}

			public void DestroySelf() {
				TimeTickSystem.OnTimeTick -= OnTimeTick;
			}

			// Save
			public string Save_Single() {
				// Stores the type through MyUtils.SaveEnumAsStringInt and the progress as text,
				// under the "RESEARCHACTIVITY" tag that Load_Single_Static_SaveState expects.
				string[] saveArr = new string[] {
					MyUtils.SaveEnumAsStringInt(researchType),
					"" + progressTick,
				};
				return MyUtils.SaveStringWithEndpoints(saveArr, "RESEARCHACTIVITY");
			}

			/// <summary>
			/// Returns only the type and progress; callbacks and productivity are not saved.
			/// Restoring means building a new Activity and then passing progressTick to
			/// SetCurrentProgressTick. Indexes 0 and 1 follow Save_Single's order.
			/// </summary>
			public static SaveState Load_Single_Static_SaveState(string save) {
				string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "RESEARCHACTIVITY");
				SaveState saveState = new SaveState {
					researchType = MyUtils.GetEnumFromStringInt<Type>(saveArr[0]), 
					progressTick = float.Parse(saveArr[1]),
				};
				return saveState;
			}
			public struct SaveState {
				public Type researchType;
			    public float progressTick;
			}
		}



		// Save
		public static string Save() {
			// Unlocked types are written by enum name through string concatenation, joined with
			// "#RESEARCHSINGLE#" and wrapped in the "RESEARCH" tag that Load reads.
			string[] saveArr = new string[] {
				"" + MyUtils.Save_List(unlockedList, (Type type) => { return "" + type; }, "#RESEARCHSINGLE#"),
			};
			return MyUtils.SaveStringWithEndpoints(saveArr, "RESEARCH");
		}

		// Load
		public static void Load(string save) {
			string[] saveArr = MyUtils.LoadStringWithEndpoints(save, "RESEARCH");
			// An empty save yields no fields; putting in one empty string keeps saveArr[0] in
			// range, so Load_List gets empty input.
			if (saveArr.Length == 0) saveArr = new string[] { "" };
			unlockedList = MyUtils.Load_List(saveArr[0], MyUtils.GetEnumFromString<Type>, "#RESEARCHSINGLE#");
		}

		public static bool IsArcadeUnlock(Type type) {
			switch (type) {
				case Type.ArcadeSpeed_1: case Type.ArcadeSpeed_2: case Type.ArcadeSpeed_3: case Type.ArcadeSpeed_4:
					return true;
				default: return false;
			}
		}

		// Accessors
		public static bool IsEverythingUnlocked() {
			// On a non-Arcade level the four Arcade speed types are ignored, so all 19 other types
			// must be unlocked to return true.
			foreach (Type researchType in Enum.GetValues(typeof(Type))) {
				if (!MapLevel.IsArcade() && IsArcadeUnlock(researchType)) continue;	// Skip Arcade unlock on Normal level

				if (!IsUnlocked(researchType)) return false;
			}
			return true;
		}

		public static bool IsUnlocked(Equip.Type equipType) {
			switch (Equip.TypeInfo.GetTypeInfo(equipType).tier) {
				default: 
				case 1: return true;
				case 2: return IsUnlocked(Research.Type.EquipTier2);
				case 3: return IsUnlocked(Research.Type.EquipTier3);
			}
		}
		public static bool IsUnlocked(BuildingType buildingType) {
			switch (buildingType) {
				case BuildingType.TrainingField:
				case BuildingType.HarvestStone:
				case BuildingType.HarvestIron:
				case BuildingType.Blacksmith:
				case BuildingType.Inspire:
				case BuildingType.Hospital:
				case BuildingType.Tower:
				case BuildingType.SpecialTrainingField:
					// Converts the building enum to the research type of the same name, e.g.
					// BuildingType.Tower to Research.Type.Tower, so each listed building needs an
					// identically spelled research type. Unlisted buildings need no research.
					return IsUnlocked(MyUtils.GetEnumFromString<Research.Type>(""+buildingType));
				default: return true;
			}
		}


		public static bool IsUnlocked(Type type) {
			return unlockedList.Contains(type);
		}

		public static ResourceAmount GetUnlockCost(Type type) {
			return new ResourceAmount(Resource.Type.Gold, GetUnlockGoldCost(type));
		}
		public static int GetUnlockGoldCost(Type type) {
			int cost = TypeInfo.GetTypeInfo(type).goldCost;
			// Subtracts the Inspire cheaper-costs bonus as a share of the cost, rounded to a whole
			// number: a cost of 300 with a bonus of 0.15 loses 45 and becomes 255.
			cost -= Mathf.RoundToInt(cost * V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.GetBonusEffect(V_ObjectInfo_NinjaTycoon_Building.SubBuilding.Inspire.Bonus.CheaperCosts));
			return cost;
		}

		public static bool CanUnlock(Type type) {
			// Check if all required previous research types are unlocked
			Type[] requiredPreviousResearchTypeArr = TypeInfo.GetTypeInfo(type).requiredPreviousResearchTypeArr;
			// Entries built without prerequisites get an empty params array rather than null, so
			// they reach the loops below: the all-required loop returns true, while the any-one
			// loop would return false.
			if (requiredPreviousResearchTypeArr == null) {
				// No requirements at all
				return true;
			}
			if (TypeInfo.GetTypeInfo(type).requiredResearchOr) {
				// OR
				foreach (Type requiredResearchType in requiredPreviousResearchTypeArr) {
					if (IsUnlocked(requiredResearchType)) return true;
				}
				return false;
			} else {
				// AND
				foreach (Type requiredResearchType in requiredPreviousResearchTypeArr) {
					if (!IsUnlocked(requiredResearchType)) return false;
				}
				return true;
			}
		}
	}
}
