/*
 * Stores item bundles within a size budget and raises events whenever a bundle is created, grows,
 * shrinks or is removed, and when the inventory becomes full or empty. Items enter and leave one
 * unit at a time through TryAddItem and TryRemoveItem. AddAnySingleItemFromInventory moves a unit
 * from another inventory by removing it there and adding it here. Free space is worked out again
 * from the bundles on every query rather than cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class V_Inventory {

    public event EventHandler<OnChangeItemBundleAmountEventArgs> OnIncreaseItemBundleAmount;
    public event EventHandler<OnChangeItemBundleAmountEventArgs> OnDecreaseItemBundleAmount;
    public event EventHandler<OnChangeItemBundleEventArgs> OnAddItemBundle;
    public event EventHandler<OnChangeItemBundleEventArgs> OnRemoveItemBundle;

    public event EventHandler OnInventoryFull;
    public event EventHandler OnInventoryEmpty;

    List<V_ItemBundle> itemBundleList;
    int maxSize;

    public V_Inventory(int maxSize) {
        this.maxSize = maxSize;
        itemBundleList = new List<V_ItemBundle>();
    }

    /// <summary>
    /// Returns the live list, so any change made through it bypasses every event.
    /// </summary>
    public List<V_ItemBundle> GetContents() {
        return itemBundleList;
    }

    /// <summary>
    /// Only tests whether some bundle's single-unit size fits the free space; nothing is moved.
    /// </summary>
    public bool CanAddAnySingleItemFromInventory(V_Inventory testInventory) {
        if (IsFull()) {
            return false;
        }
        int freeSize = GetFreeSize();
        foreach (V_ItemBundle testItemBundle in testInventory.itemBundleList) {
            if (freeSize >= testItemBundle.GetSingleInventorySize()) return true;
        }
        return false;
    }

    public V_ItemBundle AddAnySingleItemFromInventory(V_Inventory testInventory) {
        int freeSize = GetFreeSize();
        // Uses an index because TryRemoveItem can remove a bundle from testInventory while the
        // loop runs. freeSize is read once, before the loop.
        for (int i = 0; i < testInventory.itemBundleList.Count; i++) {
            V_ItemBundle testItemBundle = testInventory.itemBundleList[i];
            if (freeSize >= testItemBundle.GetSingleInventorySize()) {
                V_ItemBundle removedItemBundle = testInventory.TryRemoveItem(testItemBundle.GetItemType());
                if (removedItemBundle != null) {
                    if (TryAddItem(removedItemBundle.GetItemType())) {
                        // On success, returns the one-unit bundle that TryRemoveItem produced, not
                        // a bundle stored in either inventory.
                        return removedItemBundle;
                    } else {
                        TryAddItem(removedItemBundle.GetItemType());
                    }
                }
            }
        }
        return null;
    }

    public bool TryAddItem(V_ItemType itemType) {
        if (CanAddItem(itemType)) {
            // Adds exactly one unit, merging it into the first bundle of the same type when one
            // exists.
            foreach (V_ItemBundle itemBundle in itemBundleList) {
                if (itemBundle.GetItemType() == itemType) {
                    // Item exists, increase amount
                    int previousAmount = itemBundle.GetAmount();
                    itemBundle.AddAmount(1);
                    if (OnIncreaseItemBundleAmount != null) OnIncreaseItemBundleAmount(this, new OnChangeItemBundleAmountEventArgs { itemBundle = itemBundle, previousAmount = previousAmount, newAmount = itemBundle.GetAmount() });
                    // The full check runs after the addition, so OnInventoryFull fires on the add
                    // that leaves no free space.
                    if (IsFull()) {
                        if (OnInventoryFull != null) OnInventoryFull(this, EventArgs.Empty);
                    }
                    return true;
                }
            }
            // Item doesnt exist, add new Bundle
            V_ItemBundle newItemBundle = new V_ItemBundle(itemType, 1, new V_ItemBundle.Location(V_ItemBundle.Location.Type.Inventory, Vector3.zero));
            itemBundleList.Add(newItemBundle);
            if (OnAddItemBundle != null) OnAddItemBundle(this, new OnChangeItemBundleEventArgs { itemBundle = newItemBundle });
            if (IsFull()) {
                if (OnInventoryFull != null) OnInventoryFull(this, EventArgs.Empty);
            }
            return true;
        }
        return false;
    }

    public V_ItemBundle TryRemoveItem(V_ItemType itemType) {
        int amount = 1;
        // The returned bundle is a fresh one-unit bundle with no location; the stored bundle is
        // reduced instead.
        V_ItemBundle removedItemBundle = new V_ItemBundle(itemType, amount, null);
        for (int i = 0; i < itemBundleList.Count; i++) {
            V_ItemBundle itemBundle = itemBundleList[i];
            if (itemBundle.GetItemType() == itemType) {
                int previousAmount = itemBundle.GetAmount();
                itemBundle.RemoveAmount(amount);
                if (itemBundle.IsEmpty()) {
                    // Removing by index is safe here because the method returns right after,
                    // before the loop moves on.
                    itemBundleList.RemoveAt(i);
                    if (OnRemoveItemBundle != null) OnRemoveItemBundle(this, new OnChangeItemBundleEventArgs { itemBundle = itemBundle });
                    // Raised only when no bundles remain.
                    if (IsEmpty() && OnInventoryEmpty != null) OnInventoryEmpty(this, EventArgs.Empty);
                } else {
                    if (OnDecreaseItemBundleAmount != null) OnDecreaseItemBundleAmount(this, new OnChangeItemBundleAmountEventArgs { itemBundle = itemBundle, previousAmount = previousAmount, newAmount = itemBundle.GetAmount() });
                }
                return removedItemBundle;
            }
        }
        // Returns null when no bundle of that type is held.
        return null;
    }

    /// <summary>
    /// Takes one unit from the first bundle in list order, or returns null when the inventory is
    /// empty.
    /// </summary>
    public V_ItemBundle RemoveFirstItem() {
        if (itemBundleList.Count == 0) return null;
        return TryRemoveItem(itemBundleList[0].GetItemType());
    }

    bool CanAddItem(V_ItemType itemType) {
        // Example: with maxSize 10 and bundles using 7, an item type of size 3 fits and one of
        // size 4 is refused.
        return GetFreeSize() >= itemType.inventorySize;
    }

    public int GetMaxSize() {
        return maxSize;
    }

    public bool IsFull() {
        // Zero or negative free space counts as full.
        return GetFreeSize() <= 0;
    }

    public bool IsEmpty() {
        return itemBundleList.Count == 0;
    }

    public int GetFreeSize() {
        int freeSize = maxSize;
        foreach (V_ItemBundle itemBundle in itemBundleList) {
            freeSize -= itemBundle.GetInventorySize();
        }
        return freeSize;
    }

    public override string ToString() {
        string returnString = string.Empty;
        foreach (V_ItemBundle itemBundle in itemBundleList) {
            // Two units of a type named A produce Inventory: 2xA; while an empty inventory gives
            // only the prefix.
            returnString += itemBundle.GetAmount() + "x" + itemBundle.GetItemType().name + "; ";
        }
        return "Inventory: " + returnString;
    }

    // Debug
    public string DebugText() {
        return this.ToString();
    }






    public class OnChangeItemBundleAmountEventArgs : EventArgs {
        public V_ItemBundle itemBundle;
        public int previousAmount;
        public int newAmount;
    }
    public class OnChangeItemBundleEventArgs : EventArgs {
        public V_ItemBundle itemBundle;
    }
}
