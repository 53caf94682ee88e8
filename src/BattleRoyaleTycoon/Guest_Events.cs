/*
 * The guest's event surface. Buildings and items call the public Guest... methods, which raise the
 * matching events; building events pass the building as sender, item events pass the guest.
 * Subscribers are the nested components built in the constructor. Happiness events are forwarded
 * with a popup, and the two CalculateArenaValue methods give the expected arena price used by the
 * happiness checks and desirability scoring.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public partial class Guest {

		public event EventHandler<BaseBuildingCompleteEventArgs> OnAddedToQueue;
		public event EventHandler<BaseBuildingCompleteEventArgs> OnEnteredQueue;
		public event EventHandler<BaseBuildingCompleteEventArgs> OnKickedOutOfQueue;
		public event EventHandler<BaseBuildingCompleteEventArgs> OnLeftQueue;
		public event EventHandler<BaseBuildingCompleteEventArgs> OnEnteredBuilding;
		public event EventHandler<BaseBuildingCompleteEventArgs> OnLeftBuilding;
		/// <summary>
		/// Raised by SortBuildingListByDesirability with the score breakdowns, ordered to match the
		/// sorted buildings.
		/// </summary>
		public event EventHandler<CalculateDesireListEventArgs> OnCalculateDesireList;

		public class ParkItemEventArgs : EventArgs {
			public Park.Item parkItem;
		}

		public event EventHandler<ParkItemEventArgs> OnGrabbedItem;
		public event EventHandler<ParkItemEventArgs> OnDroppedItem;

		public event EventHandler<Happiness.HappinessEventArgs> OnHappinessEvent;

		/// <summary>
		/// Private: only GoingToLeavePark raises it, and GuestLog subscribes from inside the class.
		/// </summary>
		private event EventHandler OnGoingToLeavePark;

		public void GuestAddedToBuildingCompleteQueue(BaseBuildingComplete baseBuildingComplete) {
			// The building is both sender and argument; Desires reads it from sender.
			OnAddedToQueue?.Invoke(baseBuildingComplete, new BaseBuildingCompleteEventArgs { baseBuildingComplete = baseBuildingComplete });
		}

		public void GuestEnteredBuildingCompleteQueue(BaseBuildingComplete baseBuildingComplete) {
			OnEnteredQueue?.Invoke(baseBuildingComplete, new BaseBuildingCompleteEventArgs { baseBuildingComplete = baseBuildingComplete });
		}

		public void GuestKickedOutOfBuildingCompleteQueue(BaseBuildingComplete baseBuildingComplete) {
			OnKickedOutOfQueue?.Invoke(baseBuildingComplete, new BaseBuildingCompleteEventArgs { baseBuildingComplete = baseBuildingComplete });
		}

		public void GuestEnteredBuilding(BaseBuildingComplete baseBuildingComplete) {
			// Added to the list before the event fires, so handlers already see it there.
			enteredBuildingCompleteList.Add(baseBuildingComplete);

			OnEnteredBuilding?.Invoke(baseBuildingComplete, new BaseBuildingCompleteEventArgs { baseBuildingComplete = baseBuildingComplete });
		}

		public void GuestLeftBuilding(BaseBuildingComplete baseBuildingComplete) {
			OnLeftBuilding?.Invoke(baseBuildingComplete, new BaseBuildingCompleteEventArgs { baseBuildingComplete = baseBuildingComplete });
		}

		public void GuestDroppedItem(Park.Item parkItem) {
			// Unlike the building events, item events use the guest as sender.
			OnDroppedItem?.Invoke(this, new ParkItemEventArgs { parkItem = parkItem });
		}

		public void GuestGrabbedItem(Park.Item parkItem) {
			OnGrabbedItem?.Invoke(this, new ParkItemEventArgs { parkItem = parkItem });
		}

		public void GuestCannotFindBuildingToSolveNeed(Need.Type needType) {
			happinessLogic.GuestCannotFindBuildingToSolveNeed(needType);
		}

		private void GuestSprite_OnTextureChanged(object sender, EventArgs e) {
			material.mainTexture = GetGuestSpriteTexture();
		}

		/// <summary>
		/// The popup is skipped once the guest is destroyed, but the event is still forwarded.
		/// </summary>
		private void Happiness_OnHappinessEvent(object sender, Happiness.HappinessEventArgs e) {
			if (!isDestroyed) {
				if (Happiness.IsHappinessEventPositive(e.eventType)) {
					Popup.Create(vObject, Popup.Icon.HappinessHappy);
				} else if (Happiness.IsHappinessEventNeutral(e.eventType)) {
					Popup.Create(vObject, Popup.Icon.HappinessNeutral);
				} else {
					Popup.Create(vObject, Popup.Icon.HappinessAngry);
				}
			}

			OnHappinessEvent?.Invoke(sender, e);
		}









		/// <summary>
		/// Expected price multiplier for an arena: 1 plus 0.2 times the environment value, plus
		/// weapon family (0, 0.1, 0.2), weapon tier (0, 0.15, 0.3), size (0, 0.05, 0.1) and game
		/// mode (0, 0.1, 0.1, 0.2); values without a case count as the lowest. Example: environment
		/// 0.5, shotgun, tier 2, medium, capture the flag gives 1 + 0.1 + 0.1 + 0.15 + 0.05 + 0.1 =
		/// 1.5.
		/// </summary>
		private float CalculateArenaValue(Arena.BuildingComplete arenaBuildingComplete) {
			float baseValue = 1f;

			float arrayValue = 0.2f * arenaBuildingComplete.arena.GetAverageEnvironmentValueNormalized();

			float weaponTypeValue;
			switch(V_Item.GetWeaponType(arenaBuildingComplete.buildingWeaponType.GetWeaponItemType())) {
				default:
				case V_Item.Type.Pistol: weaponTypeValue = 0f; break;
				case V_Item.Type.Shotgun: weaponTypeValue = 0.1f; break;
				case V_Item.Type.Rifle: weaponTypeValue = 0.2f; break;
			}

			float weaponTierValue;
			switch (V_Item.GetWeaponTier(arenaBuildingComplete.buildingWeaponType.GetWeaponItemType())) {
				default:
				case 1: weaponTierValue = 0f; break;
				case 2: weaponTierValue = 0.15f; break;
				case 3: weaponTierValue = 0.3f; break;
			}

			float arenaSizeValue = 0f;
			switch(arenaBuildingComplete.GetArenaSize()) {
				default:
				case Arena.ArenaSize.Small: arenaSizeValue = 0f; break;
				case Arena.ArenaSize.Medium: arenaSizeValue = 0.05f; break;
				case Arena.ArenaSize.Large: arenaSizeValue = 0.1f; break;
			}

			float gameModeValue = 0f;
			switch (arenaBuildingComplete.GetArenaGameModeType()) {
				default:
				case Arena.GameMode.Type.Duel: gameModeValue = 0f; break;
				case Arena.GameMode.Type.CaptureTheFlag: gameModeValue = 0.1f; break;
				case Arena.GameMode.Type.TeamDeathmatch: gameModeValue = 0.1f; break;
				case Arena.GameMode.Type.BattleRoyale: gameModeValue = 0.2f; break;
			}

			return baseValue + arrayValue + weaponTypeValue + weaponTierValue + arenaSizeValue + gameModeValue;
		}

		/// <summary>
		/// Price limits around the expected price: base gold cost times the multiplier, rounded,
		/// then 90%, 110% and 130% of it. Example: base 100 and multiplier 1.5 give 150, so 135,
		/// 165 and 195.
		/// </summary>
		private void CalculateArenaValue(Arena.BuildingComplete arenaBuildingComplete, out float greatValue, out float expensive, out float tooExpensive) {
			float arenaValue = CalculateArenaValue(arenaBuildingComplete);

			int arenaBaseGoldAmount = Mathf.RoundToInt(arenaBuildingComplete.GetArenaBaseGoldCostAmount() * arenaValue);
			greatValue = arenaBaseGoldAmount * 0.9f;
			expensive = arenaBaseGoldAmount * 1.1f;
			tooExpensive = arenaBaseGoldAmount * 1.3f;
		}
	}

}
