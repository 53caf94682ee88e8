/*
 * Runs a walker to a position at a temporary speed, but only after claiming the superlogic at the
 * given priority. Its update methods do nothing; the instance serves as the owner of the claim.
 * When the walk ends, by arrival or interruption, it releases the claim if this instance still
 * holds it, restores the earlier speed and calls the matching callback.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_SuperLogicRunTo : V_IObjectActiveLogic {

    V_ObjectWalkerAnimated objectWalkerAnimated;
    V_ISuperLogic superLogic;
    int superLogicPriority;
    V_AnimationSystem.V_UnitAnimation unitAnimation;

    public V_ObjectLogic_SuperLogicRunTo(V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_ISuperLogic superLogic, int superLogicPriority) {
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
    }

    public void Update(float deltaTime) { }
    public void UpdateAsSuperLogicActive(float deltaTime) { }
    public void UpdateAsSuperLogicInactive(float deltaTime) { }

    public void RunTo(Vector3 runPosition, float finalPathMaxDistance, float speed, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted) {
        bool canMove = superLogic.TrySetSuperLogic(this, superLogicPriority);
        // If the claim is refused, the walker does not move and neither callback is called.
        if (canMove) {
            // The speed is read at call time, so a run that succeeds while another run is in
            // progress later restores the speed set by that earlier run.
            float normalSpeed = objectWalkerAnimated.GetSpeed();

            objectWalkerAnimated.SetSpeed(speed);
            objectWalkerAnimated.MoveTo(runPosition, finalPathMaxDistance, null, delegate (Vector3 vec) {
                superLogic.ClearSuperLogicIfMatches(this);

                objectWalkerAnimated.SetSpeed(normalSpeed);

                if (OnPathArrivedAtPosition != null) OnPathArrivedAtPosition(vec);
            }, delegate (Vector3 vec) {
                superLogic.ClearSuperLogicIfMatches(this);

                objectWalkerAnimated.SetSpeed(normalSpeed);

                if (OnPathMovementInterrupted != null) OnPathMovementInterrupted(vec);
            }); 
        }
    }
}
