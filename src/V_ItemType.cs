using UnityEngine;

/** @ingroup V_INVENTORY_SYSTEM
 * 
 * @brief Item type data
 * 
 * @details Data regarding the type of item, 
 * e.g. if it can be carried, if it can be placed in inventory, its inventory size, etc...
 * 
 */
public struct V_ItemType {

    public static V_ItemType NULL;

    public string name;
    public string visualName;
    public int inventorySize;
    public bool canBeCarried;
    public bool canBePlacedInInventory;

    /// <summary>
    /// New types take one inventory slot and can be both carried and stored.
    /// </summary>
    public V_ItemType(string name) {
        this.name = name;
        this.visualName = name;
        inventorySize = 1;
        canBeCarried = true;
        canBePlacedInInventory = true;
    }

    //!> Drop bundle on world on specific position world position
    public V_ItemBundle DropOnWorld(Vector3 position) {
        V_ItemBundle drop = new V_ItemBundle(this, 1, new V_ItemBundle.Location(V_ItemBundle.Location.Type.World, position));
        return drop;
    }

    /// <summary>
    /// Equality compares all fields through the struct's default Equals, so two types with the same
    /// name but different settings are not equal.
    /// </summary>
    public static bool operator ==(V_ItemType c1, V_ItemType c2) => c1.Equals(c2);
    public static bool operator !=(V_ItemType c1, V_ItemType c2)=>  !c1.Equals(c2);

}
