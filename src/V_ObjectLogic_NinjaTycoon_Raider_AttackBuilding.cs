/*
 * Runs a raider through a small state machine: while Idle it asks for a building target, walks to
 * that building's attack position, then damages it repeatedly and raises OnBuildingDamaged for
 * each hit. The target's OnDead event and the walker's arrival and interruption callbacks move the
 * state, so Update only acts in Idle and Attacking. When no target is returned, it enters a state
 * that no shown code leaves and calls OnNoMoreValidBuildings.
 */
using UnityEngine;

/*
 * Logic that lets the raider attack the buildings
 */
public class V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding : V_IObjectActiveLogic {

    public event System.EventHandler OnBuildingDamaged;
    public class OnBuildingDamagedEventArgs : System.EventArgs {
        public V_ObjectInfo_NinjaTycoon_Building targetBuilding;
        public int damageAmount;
    }
    
    private enum State {
        Idle,
        MovingToBuilding,
        Attacking,
        NoMoreValidBuilding,
    }

    private V_Object parentObject;
    private State state;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ObjectInfo_NinjaTycoon_Building targetBuilding;
    private System.Action OnNoMoreValidBuildings;
    private V_ICooldown attackCooldown;

    public V_ObjectLogic_NinjaTycoon_Raider_AttackBuilding(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, System.Action OnNoMoreValidBuildings) {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.OnNoMoreValidBuildings = OnNoMoreValidBuildings;
        state = State.Idle;

        attackCooldown = new V_ICooldown_Class(0.1f, true);
    }

    public void Update(float deltaTime) {
        switch (state) {
            case State.Idle:
                // A null result means no building is left to attack.
                targetBuilding = V_ObjectInfo_NinjaTycoon_Building.GetRaiderBuildingTarget();
                if (targetBuilding == null) {
                    // No more valid building
                    state = State.NoMoreValidBuilding;
                    OnNoMoreValidBuildings();
                } else {
                    // Subscribed before the walk starts so that a building destroyed on the way is
                    // noticed; it is unsubscribed on death or on interruption.
                    targetBuilding.healthSystemNumber.OnDead += HealthSystemNumber_OnDead;
                    Vector3 attackPosition = targetBuilding.GetAttackPosition();
                    // Arrival switches to Attacking; interruption sends the raider back to Idle.
                    objectWalkerAnimated.MoveTo(attackPosition, 5f, null, OnArrivedAtTargetBuilding, OnInterruptedMovementToTargetBuilding);
                    state = State.MovingToBuilding;
                }
                break;
            case State.MovingToBuilding:
                // Moving to target building
                break;
            case State.Attacking:
                // One point of damage is dealt each time the 0.1 cooldown reports it has elapsed.
                if (attackCooldown.TryUpdateAutoReset(deltaTime)) {
                    int damageAmount = 1;
                    targetBuilding.healthSystemNumber.Damage(parentObject, damageAmount);

                    OnBuildingDamaged?.Invoke(this, new OnBuildingDamagedEventArgs { targetBuilding = targetBuilding, damageAmount = damageAmount });
                }
                break;
            case State.NoMoreValidBuilding:
                break;
        }
    }

    /// <summary>
    /// Unsubscribes first, then returns to Idle from MovingToBuilding or Attacking, so the next
    /// Update picks a new target.
    /// </summary>
    private void HealthSystemNumber_OnDead(object sender, V_IHealthSystemNumber_Class.OnDeadEventArgs e) {
        targetBuilding.healthSystemNumber.OnDead -= HealthSystemNumber_OnDead;

        switch (state) {
            case State.MovingToBuilding:
                state = State.Idle;
                // Halts the walk so the raider doesn't keep moving toward the destroyed building.
                objectWalkerAnimated.StopMoving();
                break;
            case State.Attacking:
                state = State.Idle;
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// Does nothing, so while another logic is active the raider neither picks targets nor attacks.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    private void OnArrivedAtTargetBuilding(Vector3 vec) {
        state = State.Attacking;
    }

    /// <summary>
    /// Goes back to Idle, so the next Update asks for a target again, which may be the same
    /// building.
    /// </summary>
    private void OnInterruptedMovementToTargetBuilding(Vector3 vec) {
        state = State.Idle;
        targetBuilding.healthSystemNumber.OnDead -= HealthSystemNumber_OnDead;
    }

}
