/*
 * Builds a guest. The private constructor registers it in guestList, gives it its own material and
 * generated sprite, creates its waiting-queue handler, happiness, needs, desires, log and
 * preferences, then creates its world unit with a camera, a click handler, the happiness and needs
 * logics, animation and finally the park roaming AI. Create adds the one-time entry happiness and
 * raises OnGuestCreated; Load calls the constructor directly, so loaded guests get neither.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public partial class Guest {

		/*
		* Private constructor, to Create class use static Create(...)
		* */
		private Guest(Vector3 spawnPosition, V_IPathfinding roamPathfinding) {
			this.roamPathfinding = roamPathfinding;

			// Registered before anything else, so Init must already have created guestList.
			guestList.Add(this);

			material = new Material(Assets.i.m_GuestSpriteSheet);
			// A random stock sheet is assigned first; the generated sprite texture two lines below
			// then replaces it.
			switch (UnityEngine.Random.Range(0, 5)) {
				default:
				case 0: material.mainTexture = Assets.i.t_GuestSpriteSheet_1; break;
				case 1: material.mainTexture = Assets.i.t_GuestSpriteSheet_2; break;
				case 2: material.mainTexture = Assets.i.t_GuestSpriteSheet_3; break;
				case 3: material.mainTexture = Assets.i.t_GuestSpriteSheet_4; break;
				case 4: material.mainTexture = Assets.i.t_GuestSpriteSheet_5; break;
			}
			// Creates guestSprite on demand, which is why the subscription on the next line cannot
			// meet null.
			material.mainTexture = GetGuestSpriteTexture();
			guestSprite.OnTextureChanged += GuestSprite_OnTextureChanged;

			spawnTick = TimeTickSystem.GetTime();
			// Must come before V_ObjectLogic_Happiness and GuestLog, which subscribe to or read
			// this handler.
			waitingQueueHandler = new WaitingQueueHandler(this);
			name = MyUtils.GetRandomName();

			enteredBuildingCompleteList = new List<BaseBuildingComplete>();

			int guestStartingHappiness = Park.GetGuestStartingHappiness();
			happiness = new Happiness(this, guestStartingHappiness);
			// Forwards every happiness event to Guest.OnHappinessEvent, which GuestLog listens to.
			happiness.OnHappinessEvent += Happiness_OnHappinessEvent;

			// All needs start full at 100.
			needs = Needs.Create(this, 100, 100, 100, 100, 100);
			// Desires and GuestLog subscribe to guest events in their constructors, and handlers
			// run in the order they were added.
			desires = new Desires(this);
			guestLog = new GuestLog(this);
			preferences = new Preferences();

			// --------------------------------
			// Initialize VObject VObjectLogics
			vObject = V_GameHandlerLogic_BattleRoyaleTycoon.CreateBasicUnit(spawnPosition, 30f, material, UnitAnimTypeEnum.dBareHands_Walk, UnitAnimTypeEnum.dBareHands_Idle);
			Transform objectTransform = vObject.GetLogic<V_IObjectTransform>().GetTransform();

			// The camera follows the unit but starts disabled.
			Camera camera = V_ObjectLogic_UnitCamera.AddCamera(objectTransform, new Vector3(0, 4.2f, 0), 9f, 128, 128);
			camera.gameObject.SetActive(false);
			camera.name = "GuestCamera";

			Button_Sprite buttonSprite = vObject.GetLogic<V_IObjectTransform>().GetTransform().GetComponent<Button_Sprite>();
			// Clicking the guest opens the guest window for this guest.
			buttonSprite.ClickFunc += () => {
				BRT_Window_Guest.Show_Static(this);
			};

			// Active Needs Logic
			happinessLogic = new V_ObjectLogic_Happiness(vObject, this, happiness);
			vObject.AddActiveLogic(happinessLogic);

			guestNeeds = new V_ObjectLogic_GuestNeeds(vObject, this, needs);
			vObject.AddActiveLogic(guestNeeds);

			vObject.AddActiveLogic(new V_ObjectLogic_ComplexUnitAnimation(
				vObject,
				vObject.GetLogic<V_ObjectWalkerAnimated>(),
				vObject.GetLogic<V_IObjectWalker>(),
				vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(),
				vObject.GetLogic<V_AnimationSystem.V_UnitSkeleton>()
			));

			// Active Pathfinding Logic
			pathfindingHandler = vObject.GetLogic<V_ObjectLogic_PathfindingHandler>();

			activeAILogic = null;
			// Roaming AI is added last, after the pathfinding handler has been found, since it
			// makes the roam pathfinding active on that handler.
			AddGuestParkRoamingAI();

		}

		/*
		 * Static Initializer Method
		 * */
		public static Guest Create(Vector3 spawnPosition, V_IPathfinding roamPathfinding) {
			Guest guest = new Guest(spawnPosition, roamPathfinding);

			// Entry happiness depends on the park rating at this moment.
			guest.happinessLogic.GuestEnteredPark();

			// Fire Event
			OnGuestCreated?.Invoke(guest, EventArgs.Empty);

			return guest;
		}

	}
}
