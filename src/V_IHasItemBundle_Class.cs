/*
 * Holds one item bundle given at construction and returns the same reference on each request.
 */
using UnityEngine;

/// <summary>
/// Has Item Bundle
/// </summary>
public class V_IHasItemBundle_Class : V_IHasItemBundle {

    private V_ItemBundle itemBundle;

    public V_IHasItemBundle_Class(V_ItemBundle itemBundle) {
        this.itemBundle = itemBundle;
    }

    public V_ItemBundle GetItemBundle() {
        return itemBundle;
    }

}
