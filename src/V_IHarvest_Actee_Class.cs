using UnityEngine;

/// <summary>
/// Harvesting
/// </summary>
public class V_IHarvest_Actee_Class {
    /// <summary>
    /// Holds no state.
    /// </summary>
    public V_IHarvest_Actee_Class() { }
}
