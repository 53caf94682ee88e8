using System;
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// A place for one item. An item is first reserved for the slot while it is carried there,
    /// and is in the slot once ReceiveReservedItem runs; only the position is saved.
    /// </summary>
    public class ItemSlot<TItem> where TItem : class, IHasParkItem {

        /// <summary>
        /// Raised with this slot as sender when the reserved item arrives.
        /// </summary>
        public event EventHandler OnItemReceived;

        public Vector3 position;
        public TItem item;
        private TItem reservedItem;

        public bool IsEmpty() {
            return item == null && reservedItem == null;
        }

        public bool HasItemInSlot() {
            return item != null;
        }

        public bool ContainsItem(TItem testItem) {
            return item != null && item == testItem;
        }

        public bool ContainsAnyItemOrReservedItem() {
            return !IsEmpty();
        }

        public bool ContainsItemOrReservedItem(TItem testItem) {
            return ContainsItem(testItem) || (reservedItem != null && reservedItem == testItem);
        }

        /// <summary>
        /// Reserves an empty slot for the item; false when the slot already holds or expects one.
        /// </summary>
        public bool TryReserveSlot(TItem reserveItem) {
            if (!IsEmpty()) return false;
            reservedItem = reserveItem;
            return true;
        }

        /// <summary>
        /// The reserved item whose park item this is becomes the slot's item.
        /// </summary>
        public void ReceiveReservedItem(Park.Item parkItem) {
            if (reservedItem == null || reservedItem.GetParkItem() != parkItem) return;
            item = reservedItem;
            reservedItem = null;
            OnItemReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Frees the slot of the item, held or reserved.
        /// </summary>
        public void RemoveItem(TItem removeItem) {
            if (item == removeItem) item = null;
            if (reservedItem == removeItem) reservedItem = null;
        }

        public void DestroySelf() {
            item = null;
            reservedItem = null;
        }

        [Serializable]
        private struct SaveObject {
            public Vector3 position;
        }

        public string Save() {
            return JsonUtility.ToJson(new SaveObject { position = position });
        }

        public void Load(string saveJson) {
            position = JsonUtility.FromJson<SaveObject>(saveJson).position;
        }
    }
}
