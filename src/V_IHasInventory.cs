/*
 * Marks a type that can hand out its V_Inventory.
 */
using UnityEngine;

public interface V_IHasInventory {
    V_Inventory GetInventory();
}
