/*
 * Tracks a construction that needs a set of items, consumed one unit at a time from an actor's
 * inventory. V_IConstruction_Actee_Class keeps the remaining requirement in itemBundleArr and
 * lowers it in place. The starting total is kept separately for GetProgress. AddProgress with an
 * inventory takes one matching item and raises OnAddProgress, then raises OnComplete once every
 * requirement is at zero. CanAddProgressFromInventory runs the same matching test without changing
 * anything. GetClosest searches nearby objects for a same-team construction the given inventory
 * can advance, and V_IConstruction_Actor_Class only stores an inventory.
 */
using System.Collections.Generic;
using UnityEngine;

using static V_IConstruction_Actee_Class;

/// <summary>
/// Constructing
/// </summary>
public class V_IConstruction_Actor_Class : V_IConstruction_Actor {

    private V_Inventory inventory;

    public V_IConstruction_Actor_Class(V_Inventory inventory) {
        this.inventory = inventory;
    }
}

/// <summary>
/// Constructed
/// </summary>
public class V_IConstruction_Actee_Class : V_IConstruction_Actee {

    public class OnAddProgressEventArgs : System.EventArgs {
        public V_IConstruction_Actor constructionActor;
        public V_ItemType itemType;
    }

    public event System.EventHandler OnComplete;
    public event System.EventHandler<OnAddProgressEventArgs> OnAddProgress;

    private V_ItemBundle[] totalItemBundleArr;
    /// <summary>
    /// Sum of all required amounts at construction; it is the fixed denominator in GetProgress.
    /// </summary>
    private int totalItemCount;
    private V_ItemBundle[] itemBundleArr;

    public V_IConstruction_Actee_Class(V_ItemBundle[] itemBundleArr) {
        // Kept by reference: progress lowers the bundles in this same array, which the caller and
        // GetRequiredItems also see.
        this.itemBundleArr = itemBundleArr;

        totalItemBundleArr = new V_ItemBundle[itemBundleArr.Length];
        for (int i = 0; i < itemBundleArr.Length; i++) {
            totalItemBundleArr[i] = itemBundleArr[i].Clone();
        }

        totalItemCount = 0;
        foreach (V_ItemBundle itemBundle in itemBundleArr) {
            totalItemCount += itemBundle.GetAmount();
        }
    }

    public V_ItemBundle[] GetRequiredItems() {
        return itemBundleArr;
    }

    public bool CanAddProgressFromInventory(V_Inventory inventory) {
        List<V_ItemBundle> itemBundleList = inventory.GetContents();
        foreach (V_ItemBundle itemBundle in itemBundleList) {
            if (CanAddProgress(itemBundle.GetItemType())) {
                return true;
            }
        }
        return false;
    }

    public V_ItemType GetTypeCanAddProgressFromInventory(V_Inventory inventory) {
        List<V_ItemBundle> itemBundleList = inventory.GetContents();
        foreach (V_ItemBundle itemBundle in itemBundleList) {
            if (CanAddProgress(itemBundle.GetItemType())) {
                return itemBundle.GetItemType();
            }
        }
        return V_ItemType.NULL;
    }

    public float GetProgress() {
        int amount = 0;
        foreach (V_ItemBundle itemBundle in itemBundleArr) {
            amount += itemBundle.GetAmount();
        }
        // Fraction consumed so far. Example: requirements totalling 10 with 4 left give (10 - 4) /
        // 10 = 0.6. Multiplying by 1f forces float division.
        return ((totalItemCount - amount) * 1f) / totalItemCount;
    }

    /// <summary>
    /// Only the first bundle of a matching type is checked, so a later bundle of the same type is
    /// never considered.
    /// </summary>
    public bool CanAddProgress(V_ItemType itemType) {
        for (int i = 0; i < itemBundleArr.Length; i++) {
            if (itemBundleArr[i].GetItemType() == itemType) {
                return itemBundleArr[i].GetAmount() > 0;
            }
        }
        return false;
    }

    /// <summary>
    /// Consumes at most one unit of requirement, for the first inventory item that can be used,
    /// and takes that item out of the inventory.
    /// </summary>
    public void AddProgress(V_IConstruction_Actor constructionActor, V_Inventory inventory) {
        List<V_ItemBundle> itemBundleList = inventory.GetContents();
        foreach (V_ItemBundle itemBundle in itemBundleList) {
            if (CanAddProgress(itemBundle.GetItemType())) {
                AddProgress(constructionActor, itemBundle.GetItemType());
                // The item leaves the inventory only after the requirement was lowered and
                // OnAddProgress and OnComplete have fired.
                inventory.TryRemoveItem(itemBundle.GetItemType());
                break;
            }
        }
    }

    /// <summary>
    /// Removes one unit from the first bundle of this type. An absent type changes nothing and
    /// raises no OnAddProgress, but the completion check still runs, so OnComplete fires on any
    /// call once all requirements are met.
    /// </summary>
    public void AddProgress(V_IConstruction_Actor constructionActor, V_ItemType itemType) {
        for (int i = 0; i < itemBundleArr.Length; i++) {
            if (itemBundleArr[i].GetItemType() == itemType) {
                itemBundleArr[i].RemoveAmount(1);

                // Successfully Added Progress!
                if (OnAddProgress != null) OnAddProgress(this, new OnAddProgressEventArgs {
                    constructionActor = constructionActor,
                    itemType = itemType,
                });
                break;
            }
        }

        if (IsComplete()) {
            if (OnComplete != null) OnComplete(this, System.EventArgs.Empty);
        }
    }

    public bool IsComplete() {
        // An empty requirement array counts as complete.
        for (int i = 0; i < itemBundleArr.Length; i++) {
            if (itemBundleArr[i].GetAmount() > 0) {
                return false;
            }
        }
        return true;
    }

    // Return the closest, valid Constructable Object
    public static V_Object GetClosest(Vector3 position, float range, Team team, V_Inventory inventory) {
        // Objects are fetched by position and range, then filtered by distance again before the
        // team and inventory tests.
        List<V_Object> allObjectList = V_Object.GetList(position, range);
        allObjectList = V_Object.FilterObjectList_Distance(allObjectList, position, range);

        V_Object closest = null;

        for (int i = 0; i < allObjectList.Count; i++) {
            V_Object testObject = allObjectList[i];

            V_IConstruction_Actee constructionActee = testObject.GetLogic<V_IConstruction_Actee>();

            if (constructionActee != null) {
                // This can be constructed
                if (testObject.GetTeam().IsTeam(team) && constructionActee.CanAddProgressFromInventory(inventory)) {
                    // Same team, not complete, pickup item in inventory
                    // Target this Object
                    if (closest == null) {
                        closest = testObject;
                    } else {
                        // Closer than closest
                        if (Vector3.Distance(position, testObject.GetPosition()) < Vector3.Distance(position, closest.GetPosition())) {
                            // This one is closer
                            closest = testObject;
                        }
                    }
                }
            }
        }

        // Null when no nearby object qualifies. When two are equally close, the one earlier in the
        // list wins.
        return closest;
    }
}
