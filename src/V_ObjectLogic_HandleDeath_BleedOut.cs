/*
 * Runs a short bleed-out before removing a unit. When the button health system raises OnDead, it
 * stops the walker, hands itself to the super logic, plays an animation and starts a half-second
 * timer. While dead, each update spawns blood at the unit's position in a random direction. When
 * the timer runs out, it places a body mesh there and destroys the parent object. Before death
 * Update does nothing, and the inactive-super-logic path never advances the timer.
 */
using UnityEngine;
using V_AnimationSystem;
using static V_IHealthSystemButton_Class;
using static V_IObjectLogic_Class;

public class V_ObjectLogic_HandleDeath_BleedOut : V_IObjectActiveLogic {

    private V_Object objectParent;
    private V_IObjectWalker objectWalker;
    private V_UnitAnimation unitAnimation;
    private V_IHealthSystemButton healthSystemButton;
    private V_IHealthSystemNumber healthSystemNumber;
    private V_ISuperLogic superLogic;


    /// <summary>
    /// isDead is set only by the death handler and gates all of Update's work.
    /// </summary>
    private bool isDead;
    private float timer;


    public V_ObjectLogic_HandleDeath_BleedOut(V_Object objectParent, V_IObjectWalker objectWalker, V_UnitAnimation unitAnimation, V_IHealthSystemButton healthSystemButton, V_IHealthSystemNumber healthSystemNumber, V_ISuperLogic superLogic) {
        this.objectParent = objectParent;
        this.objectWalker = objectWalker;
        this.unitAnimation = unitAnimation;
        this.healthSystemButton = healthSystemButton;
        this.healthSystemNumber = healthSystemNumber;
        this.superLogic = superLogic;
        isDead = false;

        healthSystemButton.OnDead += HealthSystemButton_OnDead;
    }

    public V_Object GetObjectParent() {
        return objectParent;
    }



    private void HealthSystemButton_OnDead(object sender, OnDeadEventArgs e) {
        isDead = true;
        objectWalker.StopMoving();
        superLogic.SetSuperLogic(this, 999, null);
        // The timer is set after SetSuperLogic, so the countdown starts with the death handling
        // that follows.
        timer = .5f;
        unitAnimation.PlayAnim(UnitAnimTypeDefault.MinionVictory, new Vector3(0, -1), 1f, null, null, null);
    }

    public void Update(float deltaTime) {
        if (isDead) {
            // Blood spawns once per update, so the amount produced over the half second depends on
            // the frame rate.
            Blood_Handler.SpawnBlood(objectWalker.GetPosition(), MyUtils.GetRandomDir());
            timer -= deltaTime;
            if (timer <= 0) {
                // Fall down and create blood
                Generic_Mesh_Script.AddGeneric("Mesh_Bodies", objectWalker.GetPosition(), 0f, 0, 0f, new Vector3(6, 6), false);

                // Destroy Self
                objectParent.DestroySelf();
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

}
