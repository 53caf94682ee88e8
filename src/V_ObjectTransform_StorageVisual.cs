/*
 * Keeps one item-bundle visual per bundle in a storage building's inventory. It creates a visual
 * when a bundle is added and destroys the matching one when a bundle is removed. After each change
 * it lays the visuals out again in a grid centred on the building.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using V_AnimationSystem;

public class V_ObjectTransform_StorageVisual : V_IDestroySelf {

    private V_IObjectTransform objectTransformParent;
    private List<V_Object> visualObjectList;
    private V_ObjectLogic_BuildingStorage storageLogic;

    public V_ObjectTransform_StorageVisual(V_IObjectTransform objectTransformParent, V_ObjectLogic_BuildingStorage storageLogic) {
        this.objectTransformParent = objectTransformParent;
        this.storageLogic = storageLogic;
        this.visualObjectList = new List<V_Object>();

        storageLogic.GetInventory().OnAddItemBundle += delegate (object sender, V_Inventory.OnChangeItemBundleEventArgs e) {
            Vector3 pos = storageLogic.GetPosition();
            V_Object vObject = V_Object.CreateItemBundle(e.itemBundle, pos);
            visualObjectList.Add(vObject);
            RelocateInventoryVisuals();
        };
        storageLogic.GetInventory().OnRemoveItemBundle += delegate (object sender, V_Inventory.OnChangeItemBundleEventArgs e) {
            for (int i = 0; i < visualObjectList.Count; i++) {
                // Bundles are matched by reference, and only the first match is removed.
                if (visualObjectList[i].GetLogic<V_IHasItemBundle>().GetItemBundle() == e.itemBundle) {
                    // Destroy visual
                    visualObjectList[i].DestroySelf();
                    visualObjectList.RemoveAt(i);
                    break;
                }
            }
            RelocateInventoryVisuals();
        };
        RelocateInventoryVisuals();
    }
    public void DestroySelf() {
    }

    /// <summary>
    /// Places visuals 7 units apart in rows of 3, with rows going up, then shifts them so the block
    /// is centred. For example, 5 visuals fill cells (0..2, 0) and (0..1, 1), rows is 2, and the
    /// offset is (-7, -7).
    /// </summary>
    private void RelocateInventoryVisuals() {
        List<Vector3> itemBundlewWorldPositionList = new List<Vector3>();
        float itemBundleSize = 7f;
        int row = 0;
        int col = 0;
        int maxCol = 3;
        for (int i = 0; i < visualObjectList.Count; i++) {
            itemBundlewWorldPositionList.Add(storageLogic.GetPosition() + new Vector3(col * itemBundleSize, row * itemBundleSize));
            col++;
            if (col >= maxCol) {
                row++;
                col = 0;
            }
        }
        int rows = (visualObjectList.Count - 1) / maxCol + 1;
        Vector3 centerOffset = Vector3.zero;
        if (visualObjectList.Count > 1) {
            // A single row is centred on its actual count, e.g. 2 visuals give an offset of -3.5.
            if (rows <= 1) {
                centerOffset = new Vector3((visualObjectList.Count - 1) * -itemBundleSize / 2f, 0);
            } else {
                centerOffset = new Vector3((maxCol - 1) * -itemBundleSize / 2f, (rows - 1) * -itemBundleSize / 2f);
            }
        }
        
        for (int i=0;i<visualObjectList.Count; i++) {
            Vector3 worldPosition = itemBundlewWorldPositionList[i] + centerOffset;
            visualObjectList[i].GetLogic<V_IObjectTransform>().SetPosition(worldPosition);
        }
    }
}
