using System;
using UnityEngine;
using System.Collections.Generic;

/** @ingroup V_INVENTORY_SYSTEM
 * 
 * @brief Holds a type of item along with an amount
 * 
 */
public class V_ItemBundle {

    //!> Current location
    public class Location {

        public enum Type {
            World,
            Inventory
        }

        public Type type;
        public Vector3 position;

        public Location(Type type, Vector3 position) {
            this.type = type;
            this.position = position;
        }

        public Location Clone() {
            return new Location(type, position);
        }

    }

    //!> OnChangeLocation event arguments
    public class OnChangeLocationEventArgs : EventArgs {
        public Location previousLocation;
        public Location newLocation;
    }

    public event EventHandler<OnChangeLocationEventArgs> OnChangeLocation;

    //!> OnChangeAmount event arguments
    public class OnChangeAmountEventArgs : EventArgs {
        public int previousAmount;
        public int newAmount;
    }

    public event EventHandler<OnChangeAmountEventArgs> OnChangeAmount;

    private V_ItemType itemType;
    private int itemAmount;
    private Location location;  // For drops or stash in a unit

    public V_ItemBundle(V_ItemType itemType, int itemAmount = 1, Location location = null) {
        this.itemType = itemType;
        this.itemAmount = itemAmount;
        // A missing location defaults to being inside an inventory at the origin.
        if (location == null) location = new Location(Location.Type.Inventory, Vector3.zero);
        this.location = location;
    }

    //!> Creates a clone of itself
    public V_ItemBundle Clone() {
        return new V_ItemBundle(itemType, itemAmount, location == null ? null : location.Clone());
    }

    //!> The item they refer to when itemAmount = 1 (ie. Wood x1 -> Wood)
    public V_ItemType GetItemType() {
        return itemType;
    }

    //!> Can itemBundle be added to inventory
    public bool CanBePlacedInInventory() {
        return itemType.canBePlacedInInventory;
    }

    //!> Can carrier carry that item
    public bool CanBeCarried() {
        return itemType.canBeCarried;
    }

    //!> The name
    public string GetName() {
        return itemType.name;
    }

    //!> Get the total size the item takes
    public int GetInventorySize() {
        // For example 5 items of size 2 take 10 slots.
        return itemAmount * itemType.inventorySize;
    }

    //!> Get the size a single item takes
    public int GetSingleInventorySize(){
        return itemType.inventorySize;
    }

    //!> Check if itemBundle is in world at a certain location
    public bool IsInWorldPosition() {
        return location.type == Location.Type.World;
    }

    //!> Get Location
    public Location GetLocation() {
        return location;
    }

    //!> Get world location
    public Vector3 GetWorldPosition() {
        return location.position;
    }

    //!> Check if bundle is empty
    public bool IsEmpty() {
        return itemAmount == 0;
    }

    //!> Get the amount of items
    public int GetAmount() {
        return itemAmount;
    }

    //!> Add to count
    public void AddAmount(int addAmount) {
        int prevAmount = itemAmount;
        // The amount is not clamped, so it can go negative through RemoveAmount or a negative
        // AddAmount.
        itemAmount += addAmount;
        if (OnChangeAmount != null) OnChangeAmount(this, new OnChangeAmountEventArgs {
            previousAmount = prevAmount,
            newAmount = itemAmount
        });
    }

    //!> Remove from count
    public void RemoveAmount(int remAmount) {
        int prevAmount = itemAmount;
        itemAmount -= remAmount;
        if (OnChangeAmount != null) OnChangeAmount(this, new OnChangeAmountEventArgs {
            previousAmount = prevAmount,
            newAmount = itemAmount
        });
    }

    //!> Change to a new location
    public void ChangeLocation(Location.Type locationType, Vector3 position) {
        // The old location is cloned because the current Location object is changed in place;
        // listeners holding newLocation see later moves too.
        Location prevLocation = location.Clone();
        location.type = locationType;
        location.position = position;
        if (OnChangeLocation != null) OnChangeLocation(this, new OnChangeLocationEventArgs { 
            previousLocation = prevLocation,
            newLocation = location
        });
    }

    //!> List of all itemTypes ever created
    public static List<V_ItemType> itemTypeList;

    //!> Initialize all itemTypes
    public static void Init() {
        itemTypeList = new List<V_ItemType>();

        V_ItemType.NULL = new V_ItemType("NULL");
        itemTypeList.Add(new V_ItemType("Gold"));
        itemTypeList.Add(new V_ItemType("Stone"));
        itemTypeList.Add(new V_ItemType("Iron"));
        itemTypeList.Add(new V_ItemType("Wood"));
        itemTypeList.Add(new V_ItemType("Food"));
    }

    //!> Retrieve itemType from name
    public static V_ItemType GetItemType(string itemName) {
        // Every lookup rebuilds the type list and reassigns NULL, creating new ItemType values
        // each time.
        Init();
        foreach (V_ItemType itemType in itemTypeList) {
            // Matching is by exact name, which is case-sensitive.
            if (itemType.name == itemName) return itemType;
        }
        Debug.LogError("ERROR DEFAULT V_ITEMTYPE!");
        // An unknown name logs an error and returns a default struct whose name is null.
        return default(V_ItemType);
    }

}
