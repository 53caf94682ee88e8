/*
 * Runs a worker inside a workshop that repairs items, with orders supplied by the workshop through
 * ExecuteOrder after RequestNextOrder. A null order sends the worker to its idle position and
 * retries after a one-second cooldown. A repair order is a chain of walk and animation callbacks:
 * fetch the item from its slot, carry it to the workbench, hammer until it no longer needs repair,
 * then return it and ask for the next order. State is Busy during walks and repairs, which IsIdle
 * checks, while WaitingForCooldown lets Update fire the delayed retry.
 */
using V_AnimationSystem;

namespace BattleRoyaleTycoon {

	public class V_ObjectLogic_WorkerWorkshop : V_IObjectActiveLogic, V_IDestroySelf {
		private V_Object parentObject;
		private V_ItemHolder itemHolder;
		private V_ObjectWalkerAnimated objectWalkerAnimated;
		private V_AnimationSystem.V_UnitAnimation unitAnimation;

		private State state;
		private UnityEngine.Vector3 idlePosition;
		private Workshop workshop;
		private V_ICooldown cooldown;
		private System.Action cooldownAction;

		private V_Object debugTextObject;

		/// <summary>
		/// Repair points applied per hammer animation, by weapon tier; higher tiers repair less per
		/// strike.
		/// </summary>
		private const int REPAIR_AMOUNT_TIER_1 = 4;
		private const int REPAIR_AMOUNT_TIER_2 = 3;
		private const int REPAIR_AMOUNT_TIER_3 = 1;

		public V_ObjectLogic_WorkerWorkshop(V_Object parentObject, V_ItemHolder itemHolder, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Workshop workshop) {
			this.itemHolder = itemHolder;
			this.parentObject = parentObject;
			this.objectWalkerAnimated = objectWalkerAnimated;
			this.unitAnimation = unitAnimation;
			this.workshop = workshop;

			state = State.None;
		}

		public V_Object GetParentObject() {
			return parentObject;
		}

		public void Update(float deltaTime) {
			switch (state) {
			case State.Busy:
				break;

			case State.WaitingForCooldown:
				if (cooldown.TryUpdateAutoReset(deltaTime)) {
					cooldownAction();
				}
				break;
			}

		}

		public void UpdateAsSuperLogicActive(float deltaTime) {
			Update(deltaTime);
		}

		public void UpdateAsSuperLogicInactive(float deltaTime) { }

		public UnityEngine.Vector3 GetPosition() {
			return parentObject.GetPosition();
		}

		public void GoToWorkerEntrance(UnityEngine.Vector3 targetPosition, System.Action onArrivedAtTargetPosition) {
			
			objectWalkerAnimated.StopMoving();
			state = State.Busy;

			objectWalkerAnimated.MoveTo(targetPosition, 1f, null, (vec) => {
				// State drops back to None on arrival, so IsIdle already reports true when the
				// callback runs.
				state = State.None;
				onArrivedAtTargetPosition();
			}, null);
		}

		public void SetIdlePosition(UnityEngine.Vector3 idlePosition) {
			this.idlePosition = idlePosition;
		}

		public void GoToIdlePosition() {
			objectWalkerAnimated.StopMoving();
			state = State.Busy;

			// Reaching the idle position starts the order loop by asking the workshop for work.
			objectWalkerAnimated.MoveTo(idlePosition, 1f, null, (vec) => {
				RequestNextOrder();
			}, null);
		}

		public bool IsIdle() {
			// None and WaitingForCooldown both count as idle.
			return state != State.Busy;
		}

		private void RequestNextOrder() {
			workshop.RequestOrder(this);
		}

		public void ExecuteOrder(Workshop.Task task) {
			if (task == null) {
				ExecuteOrder_WaitToRequestAnotherOrder();
				return;
			}
			switch (task) {
			case Workshop.Task.RepairItem repairItem:
				ExecuteOrder(repairItem);
				break;
			default: UnityEngine.Debug.LogError("Unknown task type! " + task); break;
			}
		}

		private void ExecuteOrder_WaitToRequestAnotherOrder() {
			objectWalkerAnimated.MoveTo(idlePosition, 1f, null, null, null);
			SetCooldownAction(1f, RequestNextOrder);
		}

		private void ExecuteOrder(Workshop.Task.RepairItem repairItem) {
			state = State.Busy;

			objectWalkerAnimated.MoveTo(repairItem.itemSlotPosition, () => {
				unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Grab, (repairItem.itemSlotPosition - GetPosition()).normalized, 1f, () => {
					repairItem.item.GrabItem(itemHolder);
					objectWalkerAnimated.MoveTo(repairItem.workbench.GetWorkerPosition(), () => {

						// Places the held item at the workbench item position, measured from where
						// the worker stands.
						repairItem.item.SetItemHolderOffsetPosition(repairItem.workbench.GetWorkbenchItemPosition() - GetPosition());
						ExecuteOrder_RepairItem_Repairing(repairItem);
					}, 0.5f);
				});
			}, 6f);

		}

		private void ExecuteOrder_RepairItem_Repairing(Workshop.Task.RepairItem repairItem) {
			int repairAmount = REPAIR_AMOUNT_TIER_1;
			// Tiers other than 2 and 3 fall to the default case and use the tier 1 amount of 4.
			switch (V_Item.GetWeaponTier(repairItem.item.GetItemType())) {
			default:
			case 1:
				repairAmount = REPAIR_AMOUNT_TIER_1;
				break;
			case 2:
				repairAmount = REPAIR_AMOUNT_TIER_2;
				break;
			case 3:
				repairAmount = REPAIR_AMOUNT_TIER_3;
				break;
			}

			// Each finished hammer animation applies one repair. While NeedsRepair stays true it
			// starts another, so the number of strikes depends on how much each RepairItem call
			// restores.
			unitAnimation.PlayAnimForced(V_AnimationSystem.UnitAnimType.GetUnitAnimType("Hammer"), (repairItem.workbench.GetWorkbenchItemPosition() - GetPosition()).normalized, 1f, () => {
				repairItem.item.RepairItem(repairAmount);
				if (repairItem.item.NeedsRepair()) {
					ExecuteOrder_RepairItem_Repairing(repairItem);
				} else {
					unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Grab, (repairItem.item.GetPosition() - GetPosition()).normalized, 1f, () => {
						// Clearing the offset puts the item back at the holder's position before
						// it is carried to the slot.
						repairItem.item.SetItemHolderOffsetPosition(UnityEngine.Vector3.zero);
						repairItem.item.ShowVisual();
						objectWalkerAnimated.MoveTo(repairItem.itemSlotPosition, () => {
							unitAnimation.PlayAnimForced(UnitAnimTypeEnum.dBareHands_Grab, (repairItem.itemSlotPosition - GetPosition()).normalized, 1f, () => {
								objectWalkerAnimated.PlayAnimIdle();
								repairItem.item.DropItem(repairItem.itemSlotPosition);
								// The slot is notified before the next order is requested.
								repairItem.itemReturnedToSlotAction();
								RequestNextOrder();
							});
						}, 6f);
					});
				}
			});
		}

		public void DestroySelf() {
			if (debugTextObject != null) {
				debugTextObject.DestroySelf();
			}
		}

		private void SetCooldownAction(float cooldownTime, System.Action action) {
			State currentState = state;
			cooldown = new V_ICooldown_Class(cooldownTime, false);
			cooldownAction = () => {
				state = currentState;
				action();
			};
			state = State.WaitingForCooldown;
		}
		public void GetFiredFromBuilding() {
			// Drops everything the worker holds, including an item grabbed for a repair still in
			// progress.
			itemHolder.DropAllItems();
		}

		private enum State {
			None,
			Busy,
			WaitingForCooldown,
		}
	}
}
