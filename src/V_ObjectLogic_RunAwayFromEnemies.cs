/*
 * Watches for nearby living enemies and makes a walker flee from the first one found. A
 * closest-target finder scans the list built by GetTargetList and reports a hit to
 * FoundNearbyEnemy. That method must win the super-logic slot before the flight starts. Each leg
 * runs runAwayDistance directly away from the enemy's current position. Legs repeat until the
 * walker is far enough away, and then a one-second pause keeps scanning before it releases the
 * slot and returns to Idle. The active flag gates all of this, and SetInactive also gives up the
 * slot if a flight is under way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static V_IObjectWalker_Class;

public class V_ObjectLogic_RunAwayFromEnemies : V_IObjectActiveLogic, V_IActiveInactive, V_IObjectLogic {

    private const float RUNNING_AWAY_IDLE_TIME = 1f;

    //VARIABLES
    V_ISuperLogic superLogic;
    private int superLogicPriority;
    private V_ObjectWalkerAnimated walkerAnimated;
    private Func<Vector3> GetRunAwayFromPosition;
    private float runAwayDistance;
    private Team.Combined targetTeamCombined;
    private Vector3 moveToPosition;
    private float runningAwayIdleTimer;
    private bool active;
    private V_ObjectLogic_GetClosestTarget unitLogicFindEnemy;
    private State state;

    public V_ObjectLogic_RunAwayFromEnemies(V_ObjectWalkerAnimated walkerAnimated, float runAwayDistance, Team.Combined targetTeamCombined,
        V_ISuperLogic superLogic, int superLogicPriority) {
        this.walkerAnimated = walkerAnimated;
        this.runAwayDistance = runAwayDistance;
        this.targetTeamCombined = targetTeamCombined;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        // The finder reads the walker's position and the target list through delegates and calls
        // FoundNearbyEnemy when it reports a target. It is built with a 0.1 cooldown.
        unitLogicFindEnemy = new V_ObjectLogic_GetClosestTarget(new V_ICooldown_Class(0.1f, true), walkerAnimated.GetPosition, GetTargetList, null, FoundNearbyEnemy);
        state = State.Idle;
        active = true;
    }

    private List<V_Object> GetTargetList() {
        // The 50-unit radius is fixed here and does not depend on runAwayDistance. The filter
        // checks the distance again and keeps only enemy-team objects that have a health system
        // and are not dead.
        List<V_Object> vObjectList = V_Object.GetList(walkerAnimated.GetPosition(), 50f);
        vObjectList = V_Object.FilterObjectList(vObjectList, vObject => {
            bool isEnemy = targetTeamCombined.ContainsTeam(vObject.GetTeam());
            bool inRange = Vector3.Distance(walkerAnimated.GetPosition(), vObject.GetPosition()) <= 50f;
            V_HealthSystem healthSystem = vObject.GetLogic<V_HealthSystem>();

            return isEnemy && inRange && healthSystem != null && !healthSystem.IsDead();
        });
        return vObjectList;
    }

    public void Update(float deltaTime) {
        if (!active) {
            return;
        }
        switch (state) {
            case State.Idle:
                unitLogicFindEnemy.Update(deltaTime);
                break;
            case State.RunningAway:
                // Movement is driven by the walker, and the walker's callbacks move the state on.
                break;
            case State.RunningAwayIdle:
                runningAwayIdleTimer -= deltaTime;
                if (runningAwayIdleTimer <= 0) {
                    superLogic.ClearSuperLogicIfMatches(this);
                    state = State.Idle;
                } else {
                    unitLogicFindEnemy.Update(deltaTime);
                }
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// While another logic holds the slot, the logic still scans. Whether a found enemy leads to a
    /// flight then depends on TrySetSuperLogic.
    /// </summary>
    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (!active) return;
        unitLogicFindEnemy.Update(deltaTime);
    }

    public void SetActive() {
        if (!active) {
            active = true;
        }
    }

    /// <summary>
    /// If the logic is switched off mid-flight or mid-pause, it hands back the slot and resets to
    /// Idle. Otherwise only the flag changes.
    /// </summary>
    public void SetInactive() {
        if (active) {
            active = false;
            switch (state) {
                case State.RunningAway:
                case State.RunningAwayIdle:
                    superLogic.ClearSuperLogicIfMatches(this);
                    state = State.Idle;
                    break;
            }
        }
    }

    private void FoundNearbyEnemy(V_Object enemyObject){
        V_ITarget_Actor targetActor = enemyObject.GetLogic<V_ITarget_Actor>();
        // Only enemies that carry a V_ITarget_Actor logic can trigger a flight.
        if (targetActor != null) {
            if (superLogic.TrySetSuperLogic(this, superLogicPriority)) {
                // The enemy's position getter is kept instead of a copy of its position, so later
                // legs and the arrival check follow the enemy as it moves.
                GetRunAwayFromPosition = enemyObject.GetPosition;
                RunAway();
            }
        }
    }

    private void OnArrivedAtRunAwayPosition(Vector3 pos) {
        // With runAwayDistance 30, an enemy that kept pace and is now 20 away triggers a new leg
        // from the current spot. At 30 or more, the flight ends and the pause begins.
        if (Vector3.Distance(walkerAnimated.GetPosition(), GetRunAwayFromPosition()) >= runAwayDistance) {
            StopRunningAway();
        } else {
            RunAway();
        }
    }

    /// <summary>
    /// An interrupted run ends the flight and enters the idle pause, which scans and then releases the slot.
    /// </summary>
    private void OnInterruptedMovementToRunAwayPosition(Vector3 pos) {
        StopRunningAway();
    }

    private void RunAway() {
        state = State.RunningAway;
        // The direction points from the enemy to the walker. With the walker at (10,0), the enemy
        // at (0,0) and distance 30, the target is (40,0). If the two positions are equal, the
        // normalized vector is zero and the target is the walker's own spot.
        Vector3 dirAwayFromPosition = (walkerAnimated.GetPosition() - GetRunAwayFromPosition()).normalized;
        moveToPosition = walkerAnimated.GetPosition() + dirAwayFromPosition * runAwayDistance;
        walkerAnimated.MoveTo(moveToPosition, 5f, null, OnArrivedAtRunAwayPosition, OnInterruptedMovementToRunAwayPosition);
    }

    private void StopRunningAway() {
        // The pause lasts RUNNING_AWAY_IDLE_TIME (1 second), and Update counts it down.
        runningAwayIdleTimer = RUNNING_AWAY_IDLE_TIME;
        state = State.RunningAwayIdle;
    }

    //STRUCTS/CLASSES/ENUMS
    private enum State {
        Idle,
        RunningAway,
        RunningAwayIdle,
    }
}
