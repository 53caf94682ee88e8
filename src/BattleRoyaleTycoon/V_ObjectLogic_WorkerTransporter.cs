/*
 * Runs a park worker as a transporter that asks TransportManager for orders and carries items
 * between positions. StartTransporter walks toward a roam point and requests an order, and
 * TransportManager answers through ExecuteOrder. A null task means roam and retry after a
 * one-second cooldown; an item task chains walk, grab, walk, drop and a new request. Walks into or
 * out of a building with a worker entrance pass through that entrance and switch the worker
 * between the building's pathfinding and the park's.
 */
namespace BattleRoyaleTycoon {
	
	public class V_ObjectLogic_WorkerTransporter : V_IObjectActiveLogic, V_IDestroySelf {
		private V_Object parentObject;
		private V_ItemHolder itemHolder;
		private V_ObjectWalkerAnimated objectWalkerAnimated;
		private V_AnimationSystem.V_UnitAnimation unitAnimation;
		private Worker worker;

		private State state;
		private UnityEngine.Vector3 roamPosition;
		/// <summary>
		/// Stored even when null, so StopBeingTransporter hands back whichever order was last
		/// received.
		/// </summary>
		private TransportManager.Task activeTask;
		private V_ICooldown cooldown;
		/// <summary>
		/// Runs once the cooldown fires and puts back the state saved by SetCooldownAction, which
		/// also stops Update from polling the cooldown again.
		/// </summary>
		private System.Action cooldownAction;

		private V_Object debugTextObject;

		public V_ObjectLogic_WorkerTransporter(V_Object parentObject, V_ItemHolder itemHolder, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Worker worker) {
			this.itemHolder = itemHolder;
			this.parentObject = parentObject;
			this.objectWalkerAnimated = objectWalkerAnimated;
			this.unitAnimation = unitAnimation;
			this.worker = worker;

			state = State.None;
			activeTask = null;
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

		public void UpdateAsSuperLogicInactive(float deltaTime) {
		}

		public UnityEngine.Vector3 GetPosition() {
			return parentObject.GetPosition();
		}

		public bool IsIdle() {
			return state == State.WaitingForCooldown;
		}

		/// <summary>
		/// Release is allowed while waiting or while still walking to an order's pickup. From the
		/// moment a pickup point or building entrance is reached, the state is ExecutingOrder and
		/// the carry runs to its end.
		/// </summary>
		public bool CanStopBeingTransporter() {
			return IsIdle() || state == State.GoingToExecuteOrder;
		}

		public void StopBeingTransporter() {
			if (state == State.GoingToExecuteOrder) {
				objectWalkerAnimated.StopMoving();
				// The order goes back to TransportManager because it was not carried out.
				TransportManager.ReAddIncompleteTask(activeTask);
			}
		}

		private UnityEngine.Vector3 GetRoamPosition() {
			UnityEngine.Vector3 roamPosition = Park.GetRoamPosition(GetPosition());
			return roamPosition;
		}

		public void StartTransporter(UnityEngine.Vector3 idlePosition) {
			roamPosition = GetRoamPosition();
			objectWalkerAnimated.StopMoving();
			state = State.Busy;

			// An order is requested both right away and again on reaching the roam point.
			objectWalkerAnimated.MoveTo(roamPosition, 1f, null, (vec) => {
				RequestNextOrder();
			}, null);
			RequestNextOrder();
		}

		private void RequestNextOrder() {
			TransportManager.RequestOrder(this);
		}

		public void ExecuteOrder(TransportManager.Task task) {
			activeTask = task;
			if (task == null) {
				ExecuteOrder_WaitToRequestAnotherOrder();
				return;
			}
			
			switch (task) {
			case TransportManager.Task.ItemToPosition itemToPosition:
				ExecuteOrder(itemToPosition);
				break;
			default: UnityEngine.Debug.LogError("Unknown task type! " + task); break;
			}
		}

		private void ExecuteOrder_WaitToRequestAnotherOrder() {
			// A new roam point is chosen only once the worker is within 20 units of the current
			// one. At 5 units away a fresh point is picked; at 30 units it keeps walking to the
			// old point.
			if (UnityEngine.Vector3.Distance(GetPosition(), roamPosition) < 20f) {
				roamPosition = GetRoamPosition();
			}
			objectWalkerAnimated.MoveTo(roamPosition, 1f, null, null, null);
			SetCooldownAction(1f, RequestNextOrder);
		}

		private void ExecuteOrder(TransportManager.Task.ItemToPosition itemToPosition) {
				// This state lasts until the first arrival callback in
				// GoToPositionTestBuildingWorkerEntrance sets ExecutingOrder.
				state = State.GoingToExecuteOrder;

				// Go to position
				GoToPositionTestBuildingWorkerEntrance(itemToPosition.fromPosition, () => {
					// Arrived
					itemToPosition.GrabItemAction.Invoke(itemHolder);
					TestIfNeedsToLeaveBuilding(() => {
						GoToPositionTestBuildingWorkerEntrance(itemToPosition.toPosition, () => {
							itemToPosition.DropItemAction();
							TestIfNeedsToLeaveBuilding(() => {
								RequestNextOrder();
							});
						});
					});
				});
		}

		private void GoToPositionTestBuildingWorkerEntrance(UnityEngine.Vector3 position, System.Action onArrivedAtPosition) {
			BaseBuildingComplete b = Park.buildingManager.GetBaseBuildingCompleteAt(position);
			if (b == null || !b.HasWorkerPathfindingEntryPosition()) {
				// Not inside a building
				objectWalkerAnimated.MoveTo(position, () => {
					state = State.ExecutingOrder;
					onArrivedAtPosition();
				}, 0.5f);
			} else {
				// Go to entry position
				objectWalkerAnimated.MoveTo(b.GetWorkerPathfindingEntryPosition(), () => {
					state = State.ExecutingOrder;
					// The building's pathfinding is switched in only after the entrance is
					// reached, so the walk up to the door uses the park's.
					worker.SetActivePathfinding(b.GetPathfinding());
					objectWalkerAnimated.MoveTo(position, () => {
						onArrivedAtPosition();
					}, 0.5f);
				}, 0.5f);
			}
		}


		private void TestIfNeedsToLeaveBuilding(System.Action onLeftBuilding) {
			BaseBuildingComplete b = Park.buildingManager.GetBaseBuildingCompleteAt(GetPosition());
			if (b == null || !b.HasWorkerPathfindingEntryPosition()) {
				// Not inside a building
				worker.SetActivePathfinding(Park.pathfinding);
				onLeftBuilding();
			} else {
				objectWalkerAnimated.MoveTo(b.GetWorkerPathfindingEntryPosition(), () => {
					// Left Building
					worker.SetActivePathfinding(Park.pathfinding);
					onLeftBuilding();
				}, 0.5f);
			}
		}

		

		public void DestroySelf() {
			if (debugTextObject != null) {
				debugTextObject.DestroySelf();
			}
		}

		private void SetCooldownAction(float cooldownTime, System.Action action) {
			// The state held before waiting is captured and restored when the cooldown fires.
			// After a null order that follows a finished carry, for example, the worker goes back
			// to ExecutingOrder.
			State currentState = state;
			cooldown = new V_ICooldown_Class(cooldownTime, false);
			cooldownAction = () => {
				state = currentState;
				action();
			};
			state = State.WaitingForCooldown;
		}

		private enum State {
			None,

			Busy,
			WaitingForCooldown,
			GoingToExecuteOrder,
			ExecutingOrder,
		}
	}
}
