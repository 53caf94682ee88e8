/*
 * Runs one animated melee attack for a unit. BeginAttack plays the attack animation toward the
 * target. When the animation fires the configured trigger, it plays a sound and applies damage. It
 * reports the outcome through the callbacks it was given and through the class's events. While a
 * target is active, Update re-aims the animation each frame and cancels the attack once attacker
 * and target are farther apart than cancelAttackDistance. The callbacks from BeginAttack are kept
 * in fields and called later from animation completion, interruption or the range check, so
 * BeginAttack must run before any of those paths fire.
 */
using System;
using UnityEngine;

/*
 * Attack Class for melee-like units
 * */
public class V_AttackAnimated_Melee : V_IAttackAnimated_Class {

    /// <summary>
    /// Name of the last step taken (begin, complete, interrupted, cancel), returned by DebugText
    /// for inspection.
    /// </summary>
    string debugString = "-";

    private V_Object unitObject;
    private V_ObjectWalkerAnimated objectWalkerAnimated;
    private V_AnimationSystem.V_UnitAnimation unitAnimation;
    private float attackRange;
    private int attackDamage;
    private float attackFrameRateMod;
    private float cancelAttackDistance;
    private V_AnimationSystem.UnitAnimType attackUnitAnimType;
    private string attackTrigger;
    /// <summary>
    /// Non-null only between BeginAttack and completion or cancel; Update uses it to decide whether
    /// to check range and re-aim.
    /// </summary>
    private V_Object activeTargetObject;

    private V_IAttackTarget attackTarget;

    /// <summary>
    /// Set for each attack by BeginAttack and invoked directly, so callers must pass non-null
    /// delegates.
    /// </summary>
    private Action OnAttackCancelled;
    private Action OnAttackComplete;
    private CustomSound attackSound;

    public V_AttackAnimated_Melee(V_Object unitObject, V_ObjectWalkerAnimated objectWalkerAnimated,
        V_AnimationSystem.V_UnitAnimation unitAnimation,
        float attackRange, int attackDamage,
        float attackFrameRateMod,
        float cancelAttackDistance,
        V_AnimationSystem.UnitAnimType attackUnitAnimType = null,
        string attackTrigger = "ATTACK_HIT") {
        // A null anim type falls back to the default minion attack animation.
        if (attackUnitAnimType == null)
        {
            attackUnitAnimType = UnitAnimTypeDefault.MinionAttack;
        }
        this.unitObject = unitObject;
        this.objectWalkerAnimated = objectWalkerAnimated;
        this.unitAnimation = unitAnimation;
        this.attackRange = attackRange;
        this.attackDamage = attackDamage;
        this.attackFrameRateMod = attackFrameRateMod;
        this.cancelAttackDistance = cancelAttackDistance;
        this.attackUnitAnimType = attackUnitAnimType;
        this.attackTrigger = attackTrigger;
        // The sword sound is used unless SetAttackSound replaces it; a null sound skips playback
        // on hit.
        this.attackSound = CustomSound.Sword;
        this.activeTargetObject = null;
    }

    public void SetAttackSound(CustomSound attackSound) {
        this.attackSound = attackSound;
    }

    public override float GetAttackRange() {
        return attackRange;
    }

    public override void BeginAttack(V_IAttackTarget attackTarget, Action OnAttackCancelled, Action OnAttackComplete) {
        debugString = "BeginAttack";
        V_Object targetObject = attackTarget.targetObject;
        // Listeners are told before this attack's target and callbacks are stored in the fields.
        OnBeginAttack?.Invoke(this, new OnBeginAttackEventArgs { attackTarget = attackTarget });
        this.attackTarget = attackTarget;
        this.OnAttackCancelled = OnAttackCancelled;
        this.OnAttackComplete = OnAttackComplete;
        // Play attack animation
        activeTargetObject = targetObject;
        // The direction argument is target position minus walker position; OnAnimComplete and
        // OnAnimInterrupted are passed as the handlers that end the attack.
        unitAnimation.PlayAnimForced(
            attackUnitAnimType,
            targetObject.GetPosition() - objectWalkerAnimated.GetPosition(),
            attackFrameRateMod,
            OnAnimComplete,
            (string trigger) => {
                // Only the configured trigger (ATTACK_HIT by default) plays the sound and deals
                // damage; every trigger, matching or not, is still forwarded to OnAnimTrigger
                // below.
                if (trigger == attackTrigger) {
                    // Hit Anim
                    if (attackSound != null) {
                        Sound_Manager.PlaySound(attackSound, objectWalkerAnimated.GetPosition());
                    }
                    if (targetObject != null) {
                        // Object still exists
                        V_HealthSystem healthSystem = targetObject.GetLogic<V_HealthSystem>();
                        // Targets without a V_HealthSystem logic take no damage; this unit's
                        // object is passed as the source of the damage.
                        if (healthSystem != null) {
                            healthSystem.Damage(unitObject, attackDamage);
                        }
                    }
                }
                // Anim trigger
                OnAnimTrigger?.Invoke(this, new OnAnimTriggerEventArgs { unitAnimType = attackUnitAnimType, trigger = trigger });
            },
            OnAnimInterrupted
        );
    }

    /// <summary>
    /// Clears the active target so Update stops checking range, raises OnCompleteAttack, then calls
    /// the completion callback stored by BeginAttack.
    /// </summary>
    void OnAnimComplete(V_AnimationSystem.UnitAnim unitAnim) {
        debugString = "OnAnimComplete";
        activeTargetObject = null;
        OnCompleteAttack?.Invoke(this, new OnCompleteAttackEventArgs { attackTarget = attackTarget });
        OnAttackComplete();
    }

    void OnAnimInterrupted(V_AnimationSystem.UnitAnim interruptedUnitAnim, V_AnimationSystem.UnitAnim unitAnim, bool alreadyLooped) {
        debugString = "OnAnimInterrupted";
        // The cancel callback runs only when alreadyLooped is false; an interruption after a loop
        // ends the animation without reporting a cancel.
        if (!alreadyLooped) {
            // Animation became interrupted
            OnAttackCancelled();
        }
    }

    /// <summary>
    /// Hands this attack's own handlers to the walker to match against before clearing the
    /// interrupt handler and switching to idle. The cancel callback is not called here; Update
    /// calls it right after this method.
    /// </summary>
    public override void CancelAttack() {
        debugString = "CancelAttack";
        objectWalkerAnimated.ClearOnAnimInterruptedIfMatches(OnAnimInterrupted);
        objectWalkerAnimated.PlayAnimIdleIfOnCompleteMatches(OnAnimComplete);
        activeTargetObject = null;
        OnCancelAttack?.Invoke(this, EventArgs.Empty);
    }

    public override void Update(float deltaTime) {
        // Distance and aim here use unitObject's position, while BeginAttack aims from
        // objectWalkerAnimated's. Example: with cancelAttackDistance 10, a target 12 units away
        // cancels the attack and fires the cancel callback; at 8 units the animation is re-aimed
        // at the target's new position.
        if (activeTargetObject != null) {
            // Check if too far away to cancel
            if (Vector3.Distance(unitObject.GetPosition(), activeTargetObject.GetPosition()) > cancelAttackDistance) {
                // Too far away, cancel attack
                CancelAttack();
                OnAttackCancelled();
            } else {
                // Still attacking
                unitAnimation.UpdateAnim(
                    attackUnitAnimType,
                    activeTargetObject.GetPosition() - unitObject.GetPosition(),
                    attackFrameRateMod
                );
            }
        }
    }

    /// <summary>
    /// OnBeginAttack fires in BeginAttack, OnCancelAttack in CancelAttack, OnCompleteAttack on
    /// animation completion, and OnAnimTrigger on every animation trigger.
    /// </summary>
    public override event EventHandler<OnBeginAttackEventArgs> OnBeginAttack;
    public override event EventHandler OnCancelAttack;
    public override event EventHandler<OnCompleteAttackEventArgs> OnCompleteAttack;
    public override event EventHandler<OnAnimTriggerEventArgs> OnAnimTrigger;

    public string DebugText() {
        return debugString;
    }

}
