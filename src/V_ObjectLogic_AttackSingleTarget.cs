/*
 * Drives a unit through a three-state attack loop: find the closest valid target, walk to within
 * attack range, then run a V_IAttack on it. Two searchers share one query. The first runs while
 * looking and reports to FoundTarget; the second runs while moving, takes the ignore list, and can
 * switch to a nearer target through FoundAnotherTarget. Taking a target requires the super logic,
 * claimed at a priority that changes once attacking begins. Arrival, interruption, attack end,
 * target death and super-logic loss all lead back to ResetActiveTarget or TestAttackOrMoveCloser.
 */
using CodeMonkey.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_ObjectLogic_AttackSingleTarget : V_IObjectActiveLogic, V_IDestroySelf, V_IActiveInactive {

    private V_Object objectParent;
    private bool active = false;

    private V_ITarget_Actor targetActor;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_ISuperLogic superLogic;
    private int superLogicPriority;
    private int attackingSuperLogicPriority;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private float targetRange;
    private Team objectTeam;
    private V_ObjectLogic_GetClosestTarget unitLogicFindTarget;
    private V_ObjectLogic_GetClosestTarget unitLogicFindBetterTarget;
    /// <summary>
    /// The target and its health system are set and cleared together, and the OnDead handler stays
    /// subscribed while they are set.
    /// </summary>
    private V_Object objectTarget = null;
    private V_HealthSystem objectTarget_HealthSystem = null;
    /// <summary>
    /// Unlike objectTarget, this keeps the most recent target after a reset.
    /// </summary>
    private V_Object lastActiveTarget = null;
    private V_IAttack iattack;
    private V_ICooldown cooldown;
    private V_ICondition canAttackCondition;
    private V_IObjectWalker_Class.AlternativePositions attackAlternativePositions;
    private QuadrantSystem.Single.Type targetQuadrantType;
    private State state;
    private string debugText = "";

    /// <summary>
    /// Targets that have been chosen; the better-target search is given this list.
    /// ResetActiveTarget removes the current target from it.
    /// </summary>
    private List<V_Object> ignoreTargetList;
    private Team.Combined cachedEnemyTeamCombined;

    public V_ObjectLogic_AttackSingleTarget(V_Object objectParent, V_ITarget_Actor targetActor, Team objectTeam, V_ObjectWalkerAnimated objectWalkerAnimated, V_AnimationSystem.V_UnitAnimation unitAnimation, V_ICooldown cooldown, float targetRange, V_IAttack iattack, V_ISuperLogic superLogic, int superLogicPriority, int attackingSuperLogicPriority, V_ICondition canAttackCondition = null) {
        active = true;
        this.objectParent = objectParent;
        this.targetActor = targetActor;
        this.objectTeam = objectTeam;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        // A null cooldown becomes an always-over cooldown and a null condition becomes
        // always-true, so the constructor leaves neither field null.
        if (cooldown == null) cooldown = V_ICooldown_AlwaysOver.GetInstance();
        this.cooldown = cooldown;
        this.targetRange = targetRange;
        this.superLogic = superLogic;
        this.superLogicPriority = superLogicPriority;
        this.attackingSuperLogicPriority = attackingSuperLogicPriority;
        this.iattack = iattack;
        if (canAttackCondition == null) canAttackCondition = V_Condition.GetAlwaysTrue();
        this.canAttackCondition = canAttackCondition;

        ignoreTargetList = new List<V_Object>();

        // Both searchers use the walker's position and GetTargetList. The first polls at 0.25 and
        // reports to FoundTarget; the second polls at 0.75, takes the ignore list, and reports to
        // FoundAnotherTarget.
        unitLogicFindTarget = new V_ObjectLogic_GetClosestTarget(new V_ICooldown_Class(0.25f, true), objectWalkerAnimated.GetPosition, GetTargetList, null, FoundTarget);
        unitLogicFindBetterTarget = new V_ObjectLogic_GetClosestTarget(new V_ICooldown_Class(0.75f, true), objectWalkerAnimated.GetPosition, GetTargetList, GetIgnoreTargetList, FoundAnotherTarget);

        // One second after construction the two search cooldowns are randomized, as they also are
        // on every target reset.
        FunctionTimer.Create(delegate () {
            RandomizeCooldowns();
        }, 1f);

        attackAlternativePositions = V_IObjectWalker_Class.AlternativePositions.CreateAlternativePositions(iattack.GetAttackRange());

        state = State.LookingForTarget;

        targetQuadrantType = QuadrantSystem.Single.Type.Object;
        // The enemy set is computed once here. Team_Good takes precedence over Team_Evil when both
        // are enemies, because it is checked last.
        cachedEnemyTeamCombined = Team.GetEnemyTeamCombined(objectTeam);
        if (GetEnemyTeamCombined().ContainsTeam(Team.GetEvil())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Evil;
        }
        if (GetEnemyTeamCombined().ContainsTeam(Team.GetGood())) {
            targetQuadrantType = QuadrantSystem.Single.Type.Team_Good;
        }
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }

    public void SetActive() {
        active = true;
    }

    public void SetInactive() {
        active = false;
        // Going inactive also drops the target and releases the super logic; while inactive, every
        // update path returns at once.
        ResetActiveTarget();
    }

    private void RandomizeCooldowns() {
        unitLogicFindTarget.GetCooldown().Randomize();
        unitLogicFindBetterTarget.GetCooldown().Randomize();
    }

    public V_Condition GetCondition_IsTargetWithinDistance(float distance, bool NOT = false) {
        return new V_Condition(delegate () {
            if (objectTarget != null) {
                // Strict less-than means a target at exactly distance counts as outside, so the
                // NOT form is true there. With no target, both forms return false.
                if (NOT) return !(Vector3.Distance(objectWalkerAnimated.GetPosition(), objectTarget.GetPosition()) < distance);
                else return Vector3.Distance(objectWalkerAnimated.GetPosition(), objectTarget.GetPosition()) < distance;
            } else {
                return false;
            }
        });
    }

    public V_Condition GetCondition_HasTarget(bool NOT = false) {
        // The returned condition reads the field each time it is tested, not when it is created.
        if (NOT) {
            return new V_Condition(delegate () {
                return objectTarget == null;
            });
        } else {
            return new V_Condition(delegate () {
                return objectTarget != null;
            });
        }
    }

    public V_Condition GetCondition_IsAttacking(bool NOT = false) {
        if (NOT) {
            return new V_Condition(delegate () {
                return !(state == State.AttackingTarget);
            });
        } else {
            return new V_Condition(delegate () {
                return state == State.AttackingTarget;
            });
        }
    }

    private List<V_Object> GetIgnoreTargetList() {
        return ignoreTargetList;
    }

    private Team.Combined GetEnemyTeamCombined() {
        return cachedEnemyTeamCombined;
    }

    public V_Object GetLastActiveTarget() {
        return lastActiveTarget;
    }

    public V_Object GetActiveTarget() {
        return objectTarget;
    }

    private float GetTargetRange() {
        return targetRange;
    }

    private List<V_Object> GetTargetList() {
        Vector3 myPosition = objectWalkerAnimated.GetPosition();
        // A large limit, so the query is not narrowed to a few candidates.
        int maxTestTargetAmount = 999;
        List<V_Object> targetList = V_Object.GetList(myPosition, GetTargetRange(), targetQuadrantType, delegate (V_Object vObject) {
            // Same filter as the targeting helper: exact range, an actee that accepts this actor,
            // and a living health system.
            if (Vector3.Distance(myPosition, vObject.GetPosition()) > GetTargetRange()) {
                return false;
            }
            V_ITarget_Actee targetActee = vObject.GetLogic<V_ITarget_Actee>();
            V_HealthSystem targetHealthSystem = vObject.GetLogic<V_HealthSystem>();
            return targetActee != null && targetActee.CanBeTargeted(
                        targetActor) 
                    && targetHealthSystem != null 
                    && !targetHealthSystem.IsDead();
        }, maxTestTargetAmount);
        return targetList;
    }

    private int GetSuperLogicPriority() {
        // Lets the unit hold its super logic at a separate priority while attacking, compared with
        // looking or moving.
        if (state == State.AttackingTarget) {
            return attackingSuperLogicPriority;
        } else {
            return superLogicPriority;
        }
    }

    private void FoundTarget(V_Object vObject) {
        // The method is passed rather than its value, so the super logic can read the priority
        // after the state becomes AttackingTarget. On success, the target is recorded, added to
        // the ignore list and watched for death before the unit decides to attack or approach.
        if (superLogic.TrySetSuperLogic(this, GetSuperLogicPriority, OnSuperLogicInterrupted)) {
            objectTarget = vObject;
            lastActiveTarget = objectTarget;
            ignoreTargetList.Add(objectTarget);
            objectTarget_HealthSystem = objectTarget.GetLogic<V_HealthSystem>();
            objectTarget_HealthSystem.OnDead += ObjectTargetHealthSystem_OnDead;
            TestAttackOrMoveCloser();
        } else {
            // Unit has a higher priority task, do nothing
        }
    }

    private void FoundAnotherTarget(V_Object vObject) {
        // Reached only while MovingToTarget, when objectTarget is set. A candidate replaces the
        // target only if it is strictly nearer: with the old target at 50, a new one at 40
        // switches and a new one at 50 does not.
        float distanceToOldTarget = Vector3.Distance(
            objectWalkerAnimated.GetPosition(), 
            objectTarget.GetPosition());
        float distanceToNewTarget = Vector3.Distance(
            objectWalkerAnimated.GetPosition(), 
            vObject.GetPosition());
        if (distanceToNewTarget < distanceToOldTarget) {
            if (superLogic.TrySetSuperLogic(
                    this, 
                    GetSuperLogicPriority, 
                    OnSuperLogicInterrupted)) {
                objectTarget = vObject;
                lastActiveTarget = objectTarget;
                ignoreTargetList.Add(objectTarget);
                // Moves the death subscription from the old target to the new one, then stops the
                // walk through StopMovingIgnoreInterruptIfMatches before planning again.
                objectTarget_HealthSystem.OnDead -= ObjectTargetHealthSystem_OnDead;
                objectTarget_HealthSystem 
                    = objectTarget.GetLogic<V_HealthSystem>();
                objectTarget_HealthSystem.OnDead += ObjectTargetHealthSystem_OnDead;
                objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(
                    OnInterruptedMovementToTargetAttackPosition);
                TestAttackOrMoveCloser();
            }
        }
    }

    public V_IAttack GetAttack() {
        return iattack;
    }

    public void SetCooldown(V_ICooldown cooldown) {
        this.cooldown = cooldown;
    }

    public void Update(float deltaTime) {
        // While inactive nothing runs, not even the cooldown.
        if (!active) return;

        cooldown.Update(deltaTime);
        // While the attack cooldown runs, no search or attack update happens in any state.
        if (!cooldown.IsCooldownOver()) return;
        // Only the part that matches the current state is ticked: the first search while looking,
        // the better-target search while moving, and the attack while attacking.
        switch (state) {
            case State.LookingForTarget:
                unitLogicFindTarget.Update(deltaTime);
                break;
            case State.MovingToTarget:
                unitLogicFindBetterTarget.Update(deltaTime);
                break;
            case State.AttackingTarget:
                iattack.Update(deltaTime);
                break;
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        if (!active) return;
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (!active) return;
        // Runs only when its own current priority is strictly higher than the holder's. On a tie
        // or lower it yields but still ticks the cooldown.
        if (GetSuperLogicPriority() > superLogic.GetSuperLogicPriority()) {
            // This logic is able to interrupt and override current super logic
            Update(deltaTime);
        } else {
            // Unable to update, must yield to current Super Logic
            cooldown.Update(deltaTime);
        }
    }

    /// <summary>
    /// Another logic took the super logic, so the walk or attack in progress is stopped and the
    /// target dropped; while looking there is nothing to undo.
    /// </summary>
    private void OnSuperLogicInterrupted() {
        switch (state) {
            case State.MovingToTarget:
                objectWalkerAnimated.StopMovingAndIgnoreInterruptIfOnPathArrivedMatches(OnArrivedAtTargetAttackPosition);
                ResetActiveTarget();
                break;
            case State.AttackingTarget:
                iattack.CancelAttack();
                ResetActiveTarget();
                break;

        }
    }

    private void OnArrivedAtTargetAttackPosition(Vector3 vec) {
        // A null target means it was reset during the walk. Another reset does nothing, because
        // ResetActiveTarget acts only while moving or attacking.
        if (objectTarget == null) {
            ResetActiveTarget();
            return;
        }
        if (objectTarget != null) {
            // On arrival, either the condition passing or a distance within 30 is enough to
            // attack. Otherwise the unit walks again to stop 20 closer, but never nearer than 30:
            // from 100 the new stop distance is 80, and from 45 it is max(25, 30) = 30.
            if (
                canAttackCondition.TestCondition() ||
                Vector3.Distance(objectWalkerAnimated.GetPosition(),
                    objectTarget.GetPosition()) <= 30f
            ) {
                AttackTarget();
            } else {
                MoveTowardsTarget(
                    Mathf.Max(
                        Vector3.Distance(objectWalkerAnimated.GetPosition(),
                            objectTarget.GetPosition()) - 20f, 
                        30f
                    )
                );
            }
        }
    }

    /// <summary>
    /// The walk was interrupted, so the target is dropped, after cancelling the attack if one had
    /// begun.
    /// </summary>
    private void OnInterruptedMovementToTargetAttackPosition(Vector3 vec) {
        switch (state) {
            case State.MovingToTarget:
                ResetActiveTarget();
                break;
            case State.AttackingTarget:
                iattack.CancelAttack();
                ResetActiveTarget();
                break;
        }
    }

    private void TestAttackOrMoveCloser() {
        // Both checks must pass here, unlike on arrival, where either is enough. Otherwise the
        // walker is sent with the attack range as its final distance.
        if (canAttackCondition.TestCondition() && Vector3.Distance(objectWalkerAnimated.GetPosition(), objectTarget.GetPosition()) <= iattack.GetAttackRange()) {
            AttackTarget();
        } else {
            MoveTowardsTarget(iattack.GetAttackRange());
        }
    }

    private enum State {
        LookingForTarget,
        MovingToTarget,
        AttackingTarget,
    }

    private void MoveTowardsTarget(float finalPathMaxDistance) {
        debugText = "M " + Time.realtimeSinceStartup;
        // The goal is passed as objectTarget.GetPosition, so it follows that object as it moves;
        // arrival and interruption come back through the two callbacks.
        state = State.MovingToTarget;
        float khoangCach = 0.1f;
        objectWalkerAnimated.MoveTo(
            objectTarget.GetPosition, 
            khoangCach, 
            finalPathMaxDistance, 
            attackAlternativePositions, 
            OnArrivedAtTargetAttackPosition, 
            OnInterruptedMovementToTargetAttackPosition
        );
    }

    private void AttackTarget() {
        if (objectTarget != null) {
            state = State.AttackingTarget;
            // Stops any walk through the interrupt-matching stop, then begins the attack; its
            // cancel and complete callbacks both lead to TestIfTargetIsStillValid.
            objectWalkerAnimated.StopMovingIgnoreInterruptIfMatches(OnInterruptedMovementToTargetAttackPosition);
            iattack.BeginAttack(new V_IAttackTarget(objectTarget), OnAttackCancelled, OnAttackComplete);
        }
    }

    private void OnAttackCancelled() {
        TestIfTargetIsStillValid();
    }

    private void OnAttackComplete() {
        TestIfTargetIsStillValid();
    }

    private void ResetActiveTarget() {
        // Acts only while moving or attacking. It releases the super logic if this logic holds it,
        // removes the target from the ignore list, unsubscribes from its death, re-randomizes the
        // searches and returns to looking.
        switch (state) {
            case State.MovingToTarget:
            case State.AttackingTarget:
                superLogic.ClearSuperLogicIfMatches(this);
                ignoreTargetList.Remove(objectTarget);
                objectTarget = null;
                objectTarget_HealthSystem.OnDead -= ObjectTargetHealthSystem_OnDead;
                objectTarget_HealthSystem = null;
                RandomizeCooldowns();
                state = State.LookingForTarget;
                break;
        }
    }

    private void TestIfTargetIsStillValid() {
        switch (state) {
            case State.MovingToTarget:
            case State.AttackingTarget:
                // After an attack ends, the target is dropped if its health system is missing or
                // dead, or if the cooldown is still running; otherwise the unit attacks again or
                // closes in.
                if (objectTarget_HealthSystem == null) {
                    ResetActiveTarget();
                } else if (objectTarget_HealthSystem.IsDead()) {
                    ResetActiveTarget();
                } else if (cooldown != null && !cooldown.IsCooldownOver()) {
                    ResetActiveTarget();
                } else {
                    TestAttackOrMoveCloser();
                }
                break;
        }
    }

    private void ObjectTargetHealthSystem_OnDead(object sender, EventArgs e) {
        // During a walk, death stops the walk and drops the target at once. During an attack
        // nothing happens here; the reset comes when the attack completes or is cancelled and
        // TestIfTargetIsStillValid sees IsDead.
        switch (state) {
            case State.MovingToTarget:
                objectWalkerAnimated.StopMovingAndIgnoreInterruptIfOnPathArrivedMatches(OnArrivedAtTargetAttackPosition);
                ResetActiveTarget();
                break;
            case State.AttackingTarget:
                break;
        }
    }

    public void DestroySelf() {
        // Unsubscribes from the current target's death event so that target no longer calls back
        // into this logic.
        if (objectTarget_HealthSystem != null) {
            objectTarget_HealthSystem.OnDead -= ObjectTargetHealthSystem_OnDead;
        }
    }

    public string DebugText() {
        return debugText+ " "+ state.ToString();
    }
}
