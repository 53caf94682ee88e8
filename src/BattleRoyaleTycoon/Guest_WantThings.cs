/*
 * Chooses the next building a guest heads for: valid buildings for a need or for excitement are
 * scored through Desires, sorted best first, and the top one is returned, with excitement picks
 * refused when their score is -1000 or lower. The sort also raises OnCalculateDesireList with the
 * score breakdowns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public partial class Guest {



		/// <summary>
		/// No score threshold here: the best valid building is returned even when it carries the
		/// -9999 penalties, and null only when none are valid.
		/// </summary>
		public BaseBuildingComplete GetBestNeedBuilding(Need.Type needType) {
			List<BaseBuildingComplete> validBuildingCompleteList = BaseBuildingComplete.GetNeedBuildingGuestValidList(needType);
			validBuildingCompleteList = SortBuildingListByDesirability(validBuildingCompleteList);
			if (validBuildingCompleteList == null || validBuildingCompleteList.Count == 0) {
				// No buildings to solve this need
				return null;
			}
			BaseBuildingComplete chosenBuildingComplete = validBuildingCompleteList[0];
			return chosenBuildingComplete;
		}

		public BaseBuildingComplete GetBestExcitementBuilding() {
			List<BaseBuildingComplete> validBuildingCompleteList = BaseBuildingComplete.GetExcitementBuildingGuestValidList();
			validBuildingCompleteList = SortBuildingListByDesirability(validBuildingCompleteList, out Dictionary<BaseBuildingComplete, float> baseBuildingDesirabilityDic);
			if (validBuildingCompleteList == null || validBuildingCompleteList.Count == 0) {
				return null;
			}
			// The -9999 queue and price penalties push a score far below this limit, so such
			// buildings are refused and null is returned.
			float desireNoTolerance = -1000;
			if (baseBuildingDesirabilityDic[validBuildingCompleteList[0]] > desireNoTolerance) {
				return validBuildingCompleteList[0];
			} else {
				return null;
			}

		}
		public class CalculateDesireListEventArgs : EventArgs {
			public List<Desires.DebugDesirability> debugDesirabilityList;
		}


		private List<BaseBuildingComplete> SortBuildingListByDesirability(List<BaseBuildingComplete> buildingList) {
			return SortBuildingListByDesirability(buildingList, out Dictionary<BaseBuildingComplete, float> baseBuildingCompleteDesirabilityDic);
		}

		/// <summary>
		/// Scores each building once into the dictionary, then sorts the given list in place from
		/// highest to lowest; the same list instance is returned. Null or empty input returns null
		/// with a null dictionary.
		/// </summary>
		private List<BaseBuildingComplete> SortBuildingListByDesirability(List<BaseBuildingComplete> buildingList, out Dictionary<BaseBuildingComplete, float> baseBuildingCompleteDesirabilityDic) {
			if (buildingList == null || buildingList.Count == 0) {
				baseBuildingCompleteDesirabilityDic = null;
				return null;
			}

			baseBuildingCompleteDesirabilityDic = new Dictionary<BaseBuildingComplete, float>();
			List<Desires.DebugDesirability> debugDesirabilityList = new List<Desires.DebugDesirability>();

			// Calculate Desirability for each baseBuildingComplete
			foreach (BaseBuildingComplete baseBuildingComplete in buildingList) {
				Desires.DebugDesirability debugDesirability;
				float desirability = desires.CalculateDesirability(baseBuildingComplete, out debugDesirability);
				debugDesirabilityList.Add(debugDesirability);
				baseBuildingCompleteDesirabilityDic[baseBuildingComplete] = desirability;
			}

			// Sort from highest Desirability
			for (int i = 0; i < buildingList.Count; i++) {
				// Exchange sort: after each outer pass position i holds the highest remaining
				// score.
				for (int j = i + 1; j < buildingList.Count; j++) {
					if (baseBuildingCompleteDesirabilityDic[buildingList[j]] > baseBuildingCompleteDesirabilityDic[buildingList[i]]) {
						// Swap
						BaseBuildingComplete tmpBaseBuildingComplete = buildingList[j];
						buildingList[j] = buildingList[i];
						buildingList[i] = tmpBaseBuildingComplete;


						// The breakdowns are swapped together with the buildings so
						// OnCalculateDesireList gets them in the same order.
						Desires.DebugDesirability tmpDebug = debugDesirabilityList[j];
						debugDesirabilityList[j] = debugDesirabilityList[i];
						debugDesirabilityList[i] = tmpDebug;
					}
				}
			}

			// Fire OnCalculateDesireList
			OnCalculateDesireList?.Invoke(this, new CalculateDesireListEventArgs { debugDesirabilityList = debugDesirabilityList });

			return buildingList;
		}



	}
}
