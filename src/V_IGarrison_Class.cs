/*
 * Counts garrisoned units against a maximum. The Try methods check a limit and report success:
 * adds are checked against maxAmount and removals against zero. ForceAddAmount skips the limit.
 * Each successful change raises OnChangeGarrisonAmount with the previous amount, the new amount
 * and the signed change.
 */
using UnityEngine;

using static V_IGarrison_Class;

/// <summary>
/// Add and remove Units to produce Population
/// </summary>
public class V_IGarrison_Class : V_IGarrison {

    public event System.EventHandler<OnChangeGarrisonAmountEventArgs> OnChangeGarrisonAmount;
    public class OnChangeGarrisonAmountEventArgs : System.EventArgs {
        public int prevAmount;
        public int newAmount;
        public int changeAmount;
    }

    private int amount;
    private int maxAmount;

    /// <summary>
    /// The starting amount is not checked against the maximum.
    /// </summary>
    public V_IGarrison_Class(int startingAmount, int maxAmount) {
        this.amount = startingAmount;
        this.maxAmount = maxAmount;
    }

    public int GetGarrisonAmount() {
        return amount;
    }

    public int GetGarrisonAmountMax() {
        return maxAmount;
    }

    public void SetGarrisonAmountMax(int maxAmount) {
        // Lowering the maximum below the current amount keeps the amount; only later adds are
        // refused.
        this.maxAmount = maxAmount;
    }

    public bool CanAddAmount() {
        return CanAddAmount(1);
    }

    public bool CanAddAmount(int addAmount) {
        // Example: with amount 4 and max 5, adding 1 gives 5 and is allowed, while adding 2 gives
        // 6 and is refused.
        return amount + addAmount <= maxAmount;
    }

    public void ForceAddAmount() {
        ForceAddAmount(1);
    }

    /// <summary>
    /// This can push amount past maxAmount, and a negative addAmount lowers it.
    /// </summary>
    public void ForceAddAmount(int addAmount) {
        int prevAmount = amount;
        amount += addAmount;

        if (OnChangeGarrisonAmount != null) OnChangeGarrisonAmount(this, new OnChangeGarrisonAmountEventArgs {
            prevAmount = prevAmount,
            newAmount = amount,
            changeAmount = addAmount,
        });
    }

    public bool TryAddAmount() {
        return TryAddAmount(1);
    }

    public bool TryAddAmount(int amount) {
        if (CanAddAmount(amount)) {
            ForceAddAmount(amount);
            return true;
        }
        return false;
    }

    // Try to remove amount. Returns TRUE if succesful
    public bool TryRemoveAmount() {
        return TryRemoveAmount(1);
    }

    // Try to remove amount. Returns TRUE if succesful
    public bool TryRemoveAmount(int removeAmount) {
        // Removal is refused rather than partial: amount 2 with removeAmount 3 changes nothing and
        // returns false, so this method never takes amount below zero.
        if (amount >= removeAmount) {
            int prevAmount = amount;
            amount -= removeAmount;

            if (OnChangeGarrisonAmount != null) OnChangeGarrisonAmount(this, new OnChangeGarrisonAmountEventArgs {
                prevAmount = prevAmount,
                newAmount = amount,
                changeAmount = -removeAmount,
            });

            return true;
        } else {
            return false;
        }
    }
}
