/*
 * Holds a limited stock of projectile deflections and refills one charge each time a cooldown
 * ends. Refilling goes on whether or not this logic is in control.
 */
using UnityEngine;

public class V_ObjectLogic_ProjectileDeflect : V_IObjectActiveLogic, V_IProjectileDeflector {

    private int projectilesDeflect;
    private int projectilesDeflectMax;
    private V_ICooldown cooldown;

    public V_ObjectLogic_ProjectileDeflect(int projectilesDeflectMax, V_ICooldown cooldown) {
        this.projectilesDeflectMax = projectilesDeflectMax;
        this.projectilesDeflect = projectilesDeflectMax;
        // A null cooldown is replaced by V_ICooldown_NeverOver's instance, so Update can call it
        // without null checks.
        if (cooldown == null) cooldown = V_ICooldown_NeverOver.GetInstance();
        this.cooldown = cooldown;
    }

    public void Update(float deltaTime) {
        cooldown.Update(deltaTime);

        // One charge per finished cooldown, capped at the maximum: with a maximum of 3 and two
        // used, two cooldowns refill the stock.
        if (!cooldown.IsCooldownOver()) return;
        cooldown.ResetCooldown();

        if (projectilesDeflect < projectilesDeflectMax) {
            projectilesDeflect++;
        }
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    // V_IObjectActiveLogic
    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    public bool ShouldDeflect(V_IProjectile iprojectile) {
        // Each true answer uses one charge; at 0, projectiles are not deflected.
        if (projectilesDeflect > 0) {
            projectilesDeflect--;
            return true;
        }
        return false;
    }

}
