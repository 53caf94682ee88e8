/*
 * Wraps one inventory given at construction and returns that same instance.
 */
using UnityEngine;

/// <summary>
/// Has Inventory
/// </summary>
public class V_IHasInventory_Class : V_IHasInventory {

    private V_Inventory inventory;

    public V_IHasInventory_Class(V_Inventory inventory) {
        this.inventory = inventory;
    }

    public V_Inventory GetInventory() {
        return inventory;
    }

}
