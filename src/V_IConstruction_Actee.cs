/*
 * Something under construction. It lists the item bundles it requires and reports progress on a 0
 * to 1 scale. A construction actor adds progress either one item type at a time or from a whole
 * inventory, and the CanAdd checks take the same argument types as those two AddProgress
 * overloads. Events announce each progress step and completion.
 */
using System;
using UnityEngine;

public interface V_IConstruction_Actee {

    event EventHandler OnComplete;

    event EventHandler<V_IConstruction_Actee_Class.OnAddProgressEventArgs> OnAddProgress;

    V_ItemBundle[] GetRequiredItems();

    /// <summary>If Construction completed and requires no more work</summary>
    bool IsComplete();

    /// <summary> 0. to 1. </summary>
    float GetProgress();

    void AddProgress(V_IConstruction_Actor constructionActor, V_ItemType itemType);
    void AddProgress(V_IConstruction_Actor constructionActor, V_Inventory inventory);

    bool CanAddProgress(V_ItemType itemType);

    bool CanAddProgressFromInventory(V_Inventory inventory);
    V_ItemType GetTypeCanAddProgressFromInventory(V_Inventory inventory);
}
