using System;
using UnityEngine;

/// <summary>
/// Holds a count of units, limited by a maximum.
/// </summary>
public interface V_IGarrison {
    event EventHandler<V_IGarrison_Class.OnChangeGarrisonAmountEventArgs> OnChangeGarrisonAmount;

    /// <summary> Current amount of a type a building is holding </summary>
    int GetGarrisonAmount();

    /// <summary> Maximum amount building is able to carry </summary>
    int GetGarrisonAmountMax();

    void SetGarrisonAmountMax(int maxAmount);

    /// <summary>
    /// Adds one without the check CanAddAmount performs, so the count can go above the maximum.
    /// </summary>
    void ForceAddAmount();

    bool CanAddAmount();
}
