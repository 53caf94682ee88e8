/*
 * Tracks which park items a holder object currently carries and answers position queries with that
 * holder object's position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {
    public class V_ItemHolder {

        private V_Object holderObject;
        private List<Park.Item> holdingItemList;

        public V_ItemHolder(V_Object holderObject)
        {
            this.holderObject = holderObject;
            holdingItemList = new List<Park.Item>();
        }

        public Vector3 GetPosition() {
            return holderObject.GetPosition();
        }

        public void ItemGrabbed(Park.Item parkItem) {
            // A second grab of an item already held is ignored, so the list never holds
            // duplicates.
            if (holdingItemList.IndexOf(parkItem) == -1) holdingItemList.Add(parkItem);
        }

        public void ItemDropped(Park.Item parkItem) {
            holdingItemList.Remove(parkItem);
        }

        public void DropAllItems() {
            // Loops over a copy, so items leaving holdingItemList while they are dropped do not
            // break the enumeration.
            foreach (Park.Item item in new List<Park.Item>(holdingItemList)) {
                item.ShowVisual();
                item.DropItem();
            }
        }
    }
}
