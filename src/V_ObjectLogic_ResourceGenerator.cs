/*
 * Accumulates a resource with no upper limit. On each update the cooldown is ticked; when it fires
 * and CanGenerateResource returns true, generateResourceAmount is added and OnGenerateResource is
 * raised with the before and after totals. Callers collect the stock with
 * GetAndRemoveAllResourceAmount, which empties it. Only the active-super-logic path generates.
 */
using System;
using UnityEngine;

/*
 * Adds a handler for generating a simple resource over time 
 * Handles events for giving a hook for generating the resource
 * */
public class V_ObjectLogic_ResourceGenerator : V_IObjectActiveLogic {

    /// <summary>
    /// This is a public delegate field rather than an event, so outside code can invoke it or
    /// replace it; assigning with = discards existing handlers.
    /// </summary>
    public EventHandler<OnGenerateResourceEventArgs> OnGenerateResource;
    public class OnGenerateResourceEventArgs : EventArgs {
        public int prevAmount;
        public int newAmount;
        public int addAmount;
    }

    private int resourceAmount;
    private V_ICooldown generateResourceCooldown;
    private int generateResourceAmount;
    private Func<bool> CanGenerateResource;
    private bool TESTER;

    public V_ObjectLogic_ResourceGenerator(int startingResourceAmount, V_ICooldown generateResourceCooldown, int generateResourceAmount, Func<bool> CanGenerateResource) {
        resourceAmount = startingResourceAmount;
        this.generateResourceCooldown = generateResourceCooldown;
        this.generateResourceAmount = generateResourceAmount;
        this.CanGenerateResource = CanGenerateResource;
    }

    public void SetGenerateResourceCooldown(float time) {
        generateResourceCooldown.SetCooldownMax(time);
    }

    /// <summary>
    /// A new amount applies from the next generation and is also reflected at once in
    /// GetRatePerSecond.
    /// </summary>
    public void SetGenerateResourceAmount(int amount) {
        generateResourceAmount = amount;
    }

    public float GetRatePerSecond() {
        float generateResourceTimerMax = generateResourceCooldown.GetCooldownMax();
        // Example: a 0.5 s cooldown with an amount of 2 gives 4 per second. A cooldown max of 0
        // yields infinity.
        float ratePerSecond = 1f / generateResourceTimerMax;
        ratePerSecond *= generateResourceAmount;
        return ratePerSecond;
    }

    public int GetAndRemoveAllResourceAmount() {
        // The local variable shadows the field, so the stock is read before the field is zeroed
        // and the caller gets the full amount.
        int resourceAmount = this.resourceAmount;
        this.resourceAmount = 0;
        return resourceAmount;
    }

    public int GetResourceAmount() {
        return resourceAmount;
    }

    public int GetGenerateResourceAmount() {
        return generateResourceAmount;
    }

    public void Update(float deltaTime) {
        if (generateResourceCooldown.TryUpdateAutoReset(deltaTime)) {
            // CanGenerateResource is asked only when the cooldown fires; a false result skips that
            // cycle entirely rather than retrying on the next frame.
            if (CanGenerateResource()) {
                int prevResourceAmount = resourceAmount;
                resourceAmount += generateResourceAmount;
                OnGenerateResource?.Invoke(this, new OnGenerateResourceEventArgs {
                    prevAmount = prevResourceAmount,
                    addAmount = generateResourceAmount,
                    newAmount = resourceAmount
                });
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }

    public void DEBUG_SetTester() {
        TESTER = true;
    }

}
