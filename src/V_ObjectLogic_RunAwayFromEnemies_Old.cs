/*
 * Makes a unit flee from nearby objects of the target teams. While idle, or while another logic is
 * in control, it runs a supplied test. If the test passes and a targetable object of a target team
 * is within 50 units, it claims the super logic at its priority and starts running away from that
 * object. While running away it issues a new move 30 units away on each update until it is far
 * enough. It then idles for one second, still watching for threats, before releasing the super
 * logic and returning to Idle. SetInactive releases control when it happens mid-flight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;
using static MyUtils;
using V_AnimationSystem;

public class V_ObjectLogic_RunAwayFromEnemies_Old : V_IObjectActiveLogic, V_IActiveInactive {

    private enum State {
        Idle,
        RunningAway,
        RunningAwayIdle,
    }

    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_IObjectWalker objectWalker;
    private V_UnitAnimation unitAnimation;
    private Func<bool> TestShouldStartRunningAway;
    private Func<Vector3> GetRunAwayFromPosition;
    private float runAwayDistance;
    private Team.Combined targetTeamCombined;

    private Vector3 moveToPosition;
    private float runningAwayIdleTimer;



    /// <summary>
    /// When false, all updates return at once; starts true.
    /// </summary>
    private bool active;
    private State state;


    public V_ObjectLogic_RunAwayFromEnemies_Old(Func<bool> TestShouldStartRunningAway, float runAwayDistance, Team.Combined targetTeamCombined, V_IObjectWalker objectWalker, V_UnitAnimation unitAnimation, V_ISuperLogic superLogic, int superLogicPriority) {
        this.TestShouldStartRunningAway = TestShouldStartRunningAway;
        this.runAwayDistance = runAwayDistance;
        this.targetTeamCombined = targetTeamCombined;
        this.objectWalker = objectWalker;
        this.unitAnimation = unitAnimation;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        state = State.Idle;
        active = true;
    }

    public void Update(float deltaTime) {
        if (!active) return;
        switch (state) {
            case State.Idle:
                TryStartRunningAway();
                break;
            case State.RunningAway:
                RunAway();
                break;
            case State.RunningAwayIdle:
                runningAwayIdleTimer -= deltaTime;
                if (runningAwayIdleTimer <= 0f) {
                    // Restart
                    superLogic.ClearSuperLogicIfMatches(this);
                    state = State.Idle;
                } else {
                    // A new threat during the pause sends the unit back to RunningAway without
                    // leaving control first.
                    TryStartRunningAway();
                }
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        // The check still runs while another logic holds control, so this logic can take over by
        // priority.
        if (!active) return;
        TryStartRunningAway();
    }


    public void SetActive() {
        if (!active) {
            active = true;
        }
    }

    public void SetInactive() {
        if (active) {
            Window_DebugMessages.AddMessage("RunAwayStInactive");
            active = false;
            // Only the fleeing states hold the super logic, so only they need to release it.
            switch (state) {
                case State.RunningAway:
                case State.RunningAwayIdle:
                    superLogic.ClearSuperLogicIfMatches(this);
                    state = State.Idle;
                    break;
            }
        }
    }



    private void TryStartRunningAway() {
        if (TestShouldStartRunningAway()) {
            // Test run away
            List<V_Object> vObjectList = V_Object.GetList(objectWalker.GetPosition(), 50f);
            // GetList returns objects near 50 units; the filter then keeps exactly those within 50
            // and on a target team.
            vObjectList = V_Object.FilterObjectList(vObjectList, (V_Object vObject) => {
                bool teamMatch = targetTeamCombined.ContainsTeam(vObject.GetTeam());
                bool inRange = Vector3.Distance(objectWalker.GetPosition(), vObject.GetPosition()) <= 50f;
                return teamMatch && inRange;
            });
            // The loop does not stop at the first match, so with several threats the last
            // successful claim sets the flee source.
            foreach (V_Object hitObject in vObjectList) {
                V_ITargetable hitTargetable = hitObject.GetLogic<V_ITargetable>();
                if (hitTargetable != null) {
                    if (superLogic.TrySetSuperLogic(this, superLogicPriority, null)) {
                        Window_DebugMessages.AddMessage("RunAway!");
                        // The method is stored rather than a position, so each RunAway call reads
                        // the threat's current position.
                        GetRunAwayFromPosition = hitTargetable.GetPosition;
                        objectWalker.StopMoving();
                        state = State.RunningAway;
                    }
                }
            }
        }
    }

    private void RunAway() {
        float walkAwaySpeed = 30f;
        Vector3 runAwayDir = (objectWalker.GetPosition() - GetRunAwayFromPosition()).normalized;
        // The target is placed 30 units straight away from the threat and renewed on every update.
        moveToPosition = objectWalker.GetPosition() + runAwayDir * walkAwaySpeed;
        objectWalker.MoveTo(moveToPosition, null, null);
        unitAnimation.PlayAnim(UnitAnimTypeDefault.Walk, objectWalker.GetLastMoveDir());
        // Stops at runAwayDistance + 20, so a runAwayDistance of 40 ends the flight at 60 units.
        if (Vector3.Distance(objectWalker.GetPosition(), GetRunAwayFromPosition()) >= runAwayDistance + (walkAwaySpeed - 10f)) {
            unitAnimation.PlayAnim(UnitAnimTypeDefault.Idle, objectWalker.GetLastMoveDir());
            objectWalker.StopMoving();
            // One-second pause before control is given up.
            runningAwayIdleTimer = 1f;
            state = State.RunningAwayIdle;
        }
    }

}
