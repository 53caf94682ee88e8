using System;
using UnityEngine;

public interface V_IHarvest_Actee {
    /// <summary>
    /// Fires when the payload runs out. After that IsDepleted is true.
    /// </summary>
    event EventHandler OnPayloadDepleted;

    /// <summary>
    /// Call every frame while harvesting. OnHarvestComplete receives the items produced by one
    /// finished cycle.
    /// </summary>
    void HarvestUpdate(V_IHarvest_Actor actor, float deltaTime, Action<V_ItemType[]> OnHarvestComplete);

    /// <summary> Get Progress on a 0 to 1f scale </summary>
    float GetHarvestProgress();

    bool IsDepleted();

    int GetPayloadAmount();

    Vector3 GetPosition();
}
