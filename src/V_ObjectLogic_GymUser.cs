/*
 * Sends a gym user back and forth between the first two machines in GymTycoonHandler.machineList.
 * On Idle it walks to the next machine's interact position. On arrival it plays an attack-style
 * animation and stays Busy until a function timer returns it to Idle 5 later. Both super-logic
 * paths run the same Update.
 */
using GymTycoon;
using System;
using UnityEngine;

/*
 * Object uses Logic to do something
 * The logic is implemented and called by this script on Update() function
 */
public class V_ObjectLogic_GymUser : V_IObjectActiveLogic
{
    private enum State
    {
        Idle,
        Busy,
        Walking,
    }

    private V_Object parentObject;

    private State state;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;

    private int stateInt = 0;
    private V_Object machineObject;
    public V_ObjectLogic_GymUser(V_Object parentObject, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation) {
        this.parentObject = parentObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;

        state = State.Idle;
    }


    public void Update(float deltaTime) {
        switch (state) {
            case State.Idle:
                V_Object machineObject = GymTycoonHandler.machineList[stateInt];
                // Alternates 0, 1, 0, ..., so machineList needs at least two entries.
                stateInt = (stateInt + 1) % 2;
                // No interrupt callback is given, and Walking only ends through
                // OnArrivedAtMachine.
                objectWalkerAnimated.MoveTo(machineObject.GetLogic<V_IInteract_Actee>().GetInteractPosition(), 5f, null, OnArrivedAtMachine, null);
                // Set in the same update that issues MoveTo, so Idle starts only one walk.
                state = State.Walking;
                break;
            case State.Busy:
                break;
            case State.Walking:
                break;

        }

    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    private void OnArrivedAtMachine(Vector3 position) {
        unitAnimation.PlayAnimForced(UnitAnimTypeDefault.MinionAttack, new Vector3(0, -1), 1f, null, null, null);
        state = State.Busy;
        // The timer's return to Idle lets the next Update pick the other machine.
        CodeMonkey.Utils.FunctionTimer.Create(() => {
            state = State.Idle;
        }, 5f);
    }
}
