/*
 * Keeps a stock of ink blobs and exposes it through the garrison interface. Each update ticks a
 * cooldown; when the cooldown fires and the stock is below maxAmount, TryGenerate is consulted,
 * and if it returns true generateAmount is added. OnChangeGarrisonAmount fires first, then
 * OnGenerate. Callers take blobs with TryRemoveAmount or push them with ForceAddAmount, which
 * ignores the maximum. Only the active-super-logic path advances generation.
 */
using System;
using UnityEngine;

/*
 * Adds a handler for generating Ink Blobs over time 
 * Handles events for giving a hook for generating the resource
 * */
public class V_ObjectLogic_InkBlobGenerator : V_IObjectActiveLogic, V_IGarrison {

    public event EventHandler<V_IGarrison_Class.OnChangeGarrisonAmountEventArgs> OnChangeGarrisonAmount;
    public event EventHandler<OnGenerateEventArgs> OnGenerate;
    public class OnGenerateEventArgs : EventArgs {
        public int prevAmount;
        public int newAmount;
        public int addAmount;
    }

    private int amount;
    private int maxAmount;
    private V_ICooldown generateCooldown;
    private int generateAmount;
    private Func<bool> TryGenerate;


    public V_ObjectLogic_InkBlobGenerator(int startingAmount, int maxAmount, V_ICooldown generateCooldown, int generateAmount, Func<bool> TryGenerate) {
        amount = startingAmount;
        this.maxAmount = maxAmount;
        this.generateCooldown = generateCooldown;
        this.generateAmount = generateAmount;
        this.TryGenerate = TryGenerate;
    }

    public void SetCooldownTimer(float timer) {
        generateCooldown.SetCooldownMax(timer);
    }

    public float GetRatePerSecond() {
        float generateCooldownMax = generateCooldown.GetCooldownMax();
        // The rate is generateAmount divided by the cooldown length: a 2 s cooldown with
        // generateAmount 3 gives 1.5 per second. A cooldown max of 0 yields infinity.
        float ratePerSecond = 1f / generateCooldownMax;
        ratePerSecond *= generateAmount;
        return ratePerSecond;
    }

    public int GetGarrisonAmount() {
        return GetAmount();
    }

    public int GetGarrisonAmountMax() {
        return maxAmount;
    }



    public void SetGarrisonAmountMax(int maxAmount) {
        this.maxAmount = maxAmount;
    }

    public void ForceAddAmount() {
        ForceAddAmount(1);
    }

    public void ForceAddAmount(int addAmount) {
        int prevAmount = amount;
        // Nothing caps this sum, so the amount can exceed maxAmount, and a negative addAmount
        // lowers it.
        amount += addAmount;
        OnChangeGarrisonAmount?.Invoke(this, new V_IGarrison_Class.OnChangeGarrisonAmountEventArgs {
            prevAmount = prevAmount,
            changeAmount = addAmount,
            newAmount = amount
        });
    }

    public bool CanAddAmount() {
        return CanAddAmount(1);
    }

    public bool CanAddAmount(int addAmount) {
        // Only the current amount is compared with maxAmount: with amount 9 and max 10, the result
        // is true for any addAmount.
        return amount < maxAmount;
    }


    public int GetAmount() {
        return amount;
    }

    public bool TryRemoveAmount() {
        return TryRemoveAmount(1);
    }

    public bool TryRemoveAmount(int removeAmount) {
        // Removal is all or nothing: with amount 2, a request for 3 returns false and leaves the
        // stock unchanged.
        if (amount >= removeAmount) {
            int prevAmount = amount;
            amount -= removeAmount;
            OnChangeGarrisonAmount?.Invoke(this, new V_IGarrison_Class.OnChangeGarrisonAmountEventArgs {
                prevAmount = prevAmount,
                changeAmount = -removeAmount,
                newAmount = amount
            });
            return true;
        } else {
            return false;
        }
    }



    public void Update(float deltaTime) {
        // The cooldown is ticked on every update, even while the stock is full. After space frees
        // up, the next blob therefore waits for the cooldown's next firing.
        if (generateCooldown.TryUpdateAutoReset(deltaTime)) {
            // The check is only "below max", so a generation can overshoot: with amount 9, max 10
            // and generateAmount 3, the stock becomes 12.
            if (amount < maxAmount) {
                if (TryGenerate()) {
                    // The previous amount is captured before ForceAddAmount, because that call
                    // changes amount and raises its own event before OnGenerate.
                    int prevResourceAmount = amount;
                    ForceAddAmount(generateAmount);
                    OnGenerate?.Invoke(this, new OnGenerateEventArgs {
                        prevAmount = prevResourceAmount,
                        addAmount = generateAmount,
                        newAmount = amount
                    });
                }
            }
        }
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
    }
}
