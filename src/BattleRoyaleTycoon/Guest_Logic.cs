/*
 * Controls which AI drives the guest and how the guest's life ends. One AI logic is expected at a
 * time: AddAILogic removes the park roaming AI and attaches another, while RemoveAILogic detaches
 * it and restores roaming with the roam pathfinding. Leaving adds closing happiness, records exit
 * happiness with the park rating and destroys the guest, and loading rebuilds a guest through the
 * constructor before overwriting its state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public partial class Guest {

		/// <summary>
		/// Forwards to the pathfinding handler looked up at construction.
		/// </summary>
		public void SetActivePathfinding(V_IPathfinding pathfinding) {
			pathfindingHandler.SetActivePathfinding(pathfinding);
		}

		/*
		 * Adds Active AI Logic to guest, Destroys GuestParkRoamingAI if it is active and sets the AI active pathfinding.
		 * */
		public void AddAILogic(V_IObjectActiveLogic activeAILogic, V_IPathfinding pathfinding) {
			// Attaches first, then switches pathfinding, replacing the roam pathfinding set while
			// roaming.
			AddAILogic(activeAILogic);
			SetActivePathfinding(pathfinding);
		}

		/*
		 * Adds Active AI Logic to guest, Destroys GuestParkRoamingAI if it is active.
		 * */
		public void AddAILogic(V_IObjectActiveLogic activeAILogic) {
			// Only logs an error; the new logic still replaces the stored reference.
			if (this.activeAILogic != null) {
				Debug.LogError("Guest already has AI Logic!");
			}
			// Removes the roaming AI before the new logic starts.
			DestroyGuestParkRoamingAI();

			this.activeAILogic = activeAILogic;
			AddActiveLogic(activeAILogic);
		}

		/*
		 * Removes Active AI Logic from guest, Adds GuestParkRoamingAI if the Active AI is the same one
		 * */
		public void RemoveAILogic(V_IObjectActiveLogic activeAILogic) {
			// A mismatch only logs an error; the stored reference is cleared and the given logic
			// removed regardless.
			if (this.activeAILogic != activeAILogic) {
				Debug.LogError("Removing AI Logic don't match! " + this.activeAILogic + " " + activeAILogic);
			}
			this.activeAILogic = null;

			RemoveActiveLogic(activeAILogic);
			// Roaming resumes right away with the roam pathfinding.
			AddGuestParkRoamingAI();
		}



		private void AddActiveLogic(V_IObjectActiveLogic activeLogic) {
			vObject.AddActiveLogic(activeLogic);
		}

		private void RemoveActiveLogic(V_IObjectActiveLogic activeLogic) {
			vObject.RemoveActiveLogic(activeLogic);
		}


		/*
		 * Adds GuestParkRoamingAI and sets it to be the active pathfinding
		 * */
		public V_ObjectLogic_GuestParkRoamingAI AddGuestParkRoamingAI() {
			// Creates a fresh roaming AI each time and makes roamPathfinding active.
			V_ObjectLogic_GuestParkRoamingAI guestParkRoamingAI = new V_ObjectLogic_GuestParkRoamingAI(vObject, vObject.GetLogic<V_ObjectWalkerAnimated>(), vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(), this);
			vObject.AddActiveLogic(guestParkRoamingAI);

			SetActivePathfinding(roamPathfinding);

			return guestParkRoamingAI;
		}

		/*
		 * Removes the GuestParkRoamingAI.
		 * */
		public void DestroyGuestParkRoamingAI() {
			// Looks up the roaming logic on the object and removes it.
			V_ObjectLogic_GuestParkRoamingAI guestParkRoamingAI = vObject.GetLogic<V_ObjectLogic_GuestParkRoamingAI>();
			vObject.RemoveActiveLogic(guestParkRoamingAI);
		}

		/// <summary>
		/// The closing happiness event comes first, then OnGoingToLeavePark lets GuestLog record
		/// the leaving entry.
		/// </summary>
		public void GoingToLeavePark() {
			happinessLogic.GoingToLeavePark();
			OnGoingToLeavePark?.Invoke(this, EventArgs.Empty);
		}

		public void LeavePark() {
			// Exit happiness is read before DestroySelf.
			Park.parkRating.AddGuestExitHappiness(happiness.amount);
			DestroySelf();
		}

		public void DestroySelf() {
			// Set first so handlers that check it stop; tick handlers unsubscribe on their next
			// tick.
			isDestroyed = true;
			guestList.Remove(this);

			vObject.DestroySelf();

			// Frees this guest's sprite texture.
			UnityEngine.Object.Destroy(GetGuestSpriteTexture());

			OnGuestDestroyed?.Invoke(this, EventArgs.Empty);
		}

		public bool IsDestroyed() {
			return isDestroyed;
		}

		public Texture2D GetGuestSpriteTexture() {
			if (guestSprite == null) {
				guestSprite = new GuestSprite();
			}
			return guestSprite.GetTexture();
		}

		public void SetGuestSpriteWeapon(V_Item.Type weaponType) {
			if (guestSprite == null) {
				guestSprite = new GuestSprite();
			}
			guestSprite.ReplaceWeaponTexture(weaponType);
		}

		// Save/Load
		public int SaveId() {
			// Index in guestList, or -1 if absent; ids stay valid only while the list is
			// unchanged.
			return guestList.IndexOf(this);
		}

		public static Guest LoadId(int id) {
			return guestList[id];
		}

		[System.Serializable]
		private struct SaveObject {
			public Vector3 position;
			public string name;
			public string needsSave;
			public string happinessSave;
			public int spawnTick;
			public string happinessLogicSave;
			public string preferencesSave;
		}

		public string Save() {
			return JsonUtility.ToJson(GetSaveObject());
		}

		private SaveObject GetSaveObject() {
			return new SaveObject {
				position = GetPosition(),
				name = name,
				needsSave = needs.Save(),
				happinessSave = happiness.Save(),
				spawnTick = spawnTick,
				happinessLogicSave = happinessLogic.Save(),
				preferencesSave = preferences.Save(),
			};
		}

		public static string Save_Single_Static(Guest guest) {
			return guest.Save();
		}

		/// <summary>
		/// The constructor builds a new guest with a random look, fresh preferences and a new
		/// roaming AI at the saved position, then saved values overwrite name, needs, happiness,
		/// spawn tick, cooldowns and preferences. Needs.Load replaces the Need objects inside the
		/// same Needs instance, so the needs logic keeps reading the right values.
		/// </summary>
		public static Guest Load(string saveJson, V_IPathfinding pathfinding) {
			SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

			Guest guest = new Guest(saveObject.position, pathfinding);
			guest.name = saveObject.name;
			guest.needs.Load(saveObject.needsSave);
			guest.happiness.Load(saveObject.happinessSave);
			guest.spawnTick = saveObject.spawnTick;
			guest.happinessLogic.Load(saveObject.happinessLogicSave);
			guest.preferences.Load(saveObject.preferencesSave);

			return guest;
		}


	}
}
