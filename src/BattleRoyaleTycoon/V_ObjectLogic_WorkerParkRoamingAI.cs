/*
 * Drives a park worker through two states. It starts Idle with a random pause of 0.5 to 2 seconds,
 * and MoveTo switches it to Walking. When the walker reports either arrival or interruption, it
 * goes back to Idle with a fresh pause. Update only polls the idle cooldown.
 */
namespace BattleRoyaleTycoon {

	public class V_ObjectLogic_WorkerParkRoamingAI : V_IObjectActiveLogic {
		private V_Object parentObject;
		private V_ObjectWalkerAnimated objectWalkerAnimated;
		private V_AnimationSystem.V_UnitAnimation unitAnimation;
		private Worker worker;

		private State state;
		private V_ICooldown_Class idleCooldown;
		public int health = 100;

		public V_ObjectLogic_WorkerParkRoamingAI(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, Worker worker) {
			this.parentObject = parentObject;
			this.objectWalkerAnimated = objectWalkerAnimated;
			this.unitAnimation = unitAnimation;
			this.worker = worker;

			SetIdle();
		}

		public V_Object GetParentObject() {
			return parentObject;
		}

		public void Update(float deltaTime) {
			switch (state) {
			case State.Idle:
				if (idleCooldown.TryUpdateAutoReset(deltaTime)) {

				}
				break;

			case State.Walking:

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

		private void SetIdle() {
			state = State.Idle;
			// Each call builds a new cooldown, so each idle spell gets its own random length.
			idleCooldown = new V_ICooldown_Class(UnityEngine.Random.Range(0.5f, 2f), true);
			idleCooldown.ResetCooldown();
		}
		
		public void MoveTo(UnityEngine.Vector3 newPosition) {
			state = State.Walking;
			// Both the arrival and the interruption callbacks lead to SetIdle, so a blocked path
			// still ends the Walking state.
			objectWalkerAnimated.MoveTo(newPosition, 3f, null, (vec) => {
				SetIdle();
			}, (vec) => {
				SetIdle();
			});
		}

		

		private enum State {
			Idle,
			Walking,
		}

	}
}
