/*
 * Unlocks fixed milestone achievements by checking park statistics on every OnTimeTick_50 event.
 * Each newly met milestone queues a congratulation text, and the texts are shown one at a time in
 * the congratulations window. The constructor builds the milestone list and subscribes the tick
 * handler. Each tick first recomputes the guest totals from Park.dataLog, then runs TryAchieve on
 * every entry, then tries to show the oldest queued text. The guest-total milestones read those
 * totals through Park.achievements, so they only see the fresh sums when this instance is the one
 * held there. Achieved flags are saved and loaded by list position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon
{
	public class BRT_Achievements
	{
		/// <summary>
		/// Serialized form holds one flag per achievement, in the same order as achievementList.
		/// </summary>
		[Serializable]
		struct SaveObject
		{
			public bool[] achievedBoolArray;
		}

		public enum AchievementType
		{
			ParkRating,
			Workers,
			GuestsInsidePark,
			GuestsEntertained,
			ArenasBuilt,
			BuildingsBuilt,
			GuestsTotal
		}

		/// <summary>
		/// One milestone: the statistic selected by achievementType must reach amount, and
		/// isAchieved stays true once set.
		/// </summary>
		public class Achievement
		{
			public AchievementType achievementType;
			public bool isAchieved;
			public int amount;

			/// <summary>
			/// Returns true only on the call where the milestone first becomes met. Once achieved
			/// it returns false without rechecking, which keeps each text from being queued twice.
			/// </summary>
			public bool TryAchieve()
			{
				if (isAchieved)
				{
					return false;
				}

				switch (achievementType)
				{
					case AchievementType.ParkRating:
						isAchieved = Park.parkRating.GetRating() >= amount;
						break;
					case AchievementType.ArenasBuilt:
						isAchieved = Park.buildingsHandler.GetBuildingCompleteList(Park.BuildingsHandler.BuildingType.Arena).Count >= amount;
						break;
					case AchievementType.BuildingsBuilt:
						// Counts completed buildings that are not arenas; for example 10 completed
						// buildings of which 3 are arenas gives 7, meeting the 7-building
						// milestone.
						isAchieved = Park.buildingsHandler.GetFullBuildingCompleteList().Count - Park.buildingsHandler.GetBuildingCompleteList(Park.BuildingsHandler.BuildingType.Arena).Count >= amount;
						break;
					case AchievementType.GuestsEntertained:
						// Reads the totals kept by the instance stored in Park.achievements, which
						// its tick handler refreshes.
						isAchieved = Park.achievements.totalGuestsEntertained >= amount;
						break;
					case AchievementType.GuestsInsidePark:
						isAchieved = Guest.GetGuestAmount() >= amount;
						break;
					case AchievementType.GuestsTotal:
						isAchieved = Park.achievements.totalGuestsEntered >= amount;
						break;
					case AchievementType.Workers:
						isAchieved = Worker.GetWorkerAmount() >= amount;
						break;
				}

				if (isAchieved)
				{
					Debug.Log("Achievement: " + GetString());
				}
				return isAchieved;
			}

			public string GetString()
			{
				switch (achievementType)
				{
					// Any unlisted type falls through to the park rating text.
					default:
					case AchievementType.ParkRating:
						return BRT_Localization.GetString(BRT_Localization.Key.AchievedNumParkRating, amount + "");
					case AchievementType.ArenasBuilt:
						return BRT_Localization.GetString(BRT_Localization.Key.BuiltNumArenas, amount + "");
					case AchievementType.BuildingsBuilt:
						return BRT_Localization.GetString(BRT_Localization.Key.BuiltNumBuildings, amount + "");
					case AchievementType.GuestsEntertained:
						return BRT_Localization.GetString(BRT_Localization.Key.NumGuestsEntertained, amount + "");
					case AchievementType.GuestsInsidePark:
						return BRT_Localization.GetString(BRT_Localization.Key.NumGuestsInsidePark, amount + "");
					case AchievementType.GuestsTotal:
						return BRT_Localization.GetString(BRT_Localization.Key.NumGuestsVisitedTotal, amount + "");
					case AchievementType.Workers:
						return BRT_Localization.GetString(BRT_Localization.Key.HiredNumWorkers, amount + "");
				}
			}
		}

		/// <summary>
		/// Order matters because saved flags are matched to achievements by index. Reordering or
		/// inserting entries shifts old flags onto other milestones, while entries appended at the
		/// end keep their current flag when a shorter save is loaded.
		/// </summary>
		List<Achievement> achievementList;
		/// <summary>
		/// Texts of newly unlocked achievements waiting for the window, with the oldest at index 0.
		/// </summary>
		List<string> congratulationsQueue;

		/// <summary>
		/// Sums over every entry of the data log, rebuilt from zero on each tick rather than
		/// incremented.
		/// </summary>
		int totalGuestsEntertained;
		int totalGuestsEntered;

		public BRT_Achievements()
		{
			// Several entries of one type can unlock on the same tick, and each queues its own
			// text.
			achievementList = new List<Achievement>()
			{
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 10 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 20 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 40 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 50 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 60 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 70 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 80 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 90 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 95 },
				new Achievement{ achievementType = AchievementType.ParkRating, amount = 100 },

				new Achievement{ achievementType = AchievementType.Workers, amount = 30 },
				new Achievement{ achievementType = AchievementType.Workers, amount = 50 },
				new Achievement{ achievementType = AchievementType.Workers, amount = 80 },
				new Achievement{ achievementType = AchievementType.Workers, amount = 100 },

				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 25 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 100 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 150 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 200 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 250 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 300 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 350 },
				new Achievement{ achievementType = AchievementType.GuestsInsidePark, amount = 400 },

				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 100 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 250 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 500 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 750 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 1000 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 1500 },
				new Achievement{ achievementType = AchievementType.GuestsEntertained, amount = 2000 },

				new Achievement{ achievementType = AchievementType.ArenasBuilt, amount = 1 },
				new Achievement{ achievementType = AchievementType.ArenasBuilt, amount = 3 },
				new Achievement{ achievementType = AchievementType.ArenasBuilt, amount = 5 },

				new Achievement{ achievementType = AchievementType.BuildingsBuilt, amount = 7 },
				new Achievement{ achievementType = AchievementType.BuildingsBuilt, amount = 14 },
				new Achievement{ achievementType = AchievementType.BuildingsBuilt, amount = 20 },

				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 100 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 250 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 500 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 750 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 1000 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 1500 },
				new Achievement{ achievementType = AchievementType.GuestsTotal, amount = 2000 },
			};

			congratulationsQueue = new List<string>();

			// No checks or displays happen until the first OnTimeTick_50 event after construction.
			TimeTickSystem.OnTimeTick_50 += TimeTickSystem_OnTimeTick_50;
		}

		void TimeTickSystem_OnTimeTick_50(object sender, TimeTickSystem.OnTimeTickEventArgs e)
		{
			int totalEnt = 0;
			// Totals are rebuilt before the checks below so GuestsEntertained and GuestsTotal
			// milestones compare against this tick's values.
			foreach (int guestsEntertained in Park.dataLog.guestsEntertainedCount)
			{
				totalEnt += guestsEntertained;
			}
			totalGuestsEntertained = totalEnt;

			totalEnt = 0;
			foreach (int guestsEntered in Park.dataLog.guestsEnteredParkCount)
			{
				totalEnt += guestsEntered;
			}
			totalGuestsEntered = totalEnt;

			foreach (Achievement achievement in achievementList)
			{
				if (achievement.TryAchieve())
				{
					congratulationsQueue.Add(achievement.GetString());
				}
			}
			
			// At most one text is shown per tick. If the window is still open, the text stays at
			// the head and is retried on the next tick, so a burst of unlocks appears one after
			// another as the window is closed.
			if (congratulationsQueue.Count > 0)
			{
				string congratulationsText = congratulationsQueue[0];
				if (TryShowCongratulations(congratulationsText))
				{
					congratulationsQueue.RemoveAt(0);
				}
			}
		}

		/// <summary>
		/// Shows the text only when the window is not already visible and reports whether it did,
		/// so the caller knows whether to dequeue it.
		/// </summary>
		bool TryShowCongratulations(string congratulationsText)
		{
			if (!BRT_Window_Congratulations.IsVisible_Static())
			{
				BRT_Window_Congratulations.Show_Static(congratulationsText);
				return true;
			}

			return false;
		}

		SaveObject GetSaveObject()
		{
			bool[] achArr = new bool[achievementList.Count];
			for (int i = 0; i < achievementList.Count; i++)
			{
				Achievement achievement = achievementList[i];
				achArr[i] = achievement.isAchieved;
			}

			return new SaveObject
			{
				achievedBoolArray = achArr
			};
		}

		public string Save()
		{
			return JsonUtility.ToJson(GetSaveObject());
		}

		/// <summary>
		/// Restores flags by index: extra saved flags beyond the list are ignored, and list entries
		/// beyond the saved array keep their current value.
		/// </summary>
		public void Load(string saveJson)
		{
			// With no save text, the current state is serialized and read back, so the flags stay
			// unchanged.
			if (string.IsNullOrEmpty(saveJson))
			{
				saveJson = JsonUtility.ToJson(GetSaveObject());
			}


			SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

			for (int i = 0; i < saveObject.achievedBoolArray.Length; i++)
			{
				if (i >= achievementList.Count)
				{
					break;
				}

				achievementList[i].isAchieved = saveObject.achievedBoolArray[i];
            }
		}
	}
}
