using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// Holds a list of ItemSlots
    /// </summary>
    public class ItemSlotContainer<TItemSlot, TItemSlotItem> where TItemSlot : ItemSlot<TItemSlotItem>, new() where TItemSlotItem : class, IHasParkItem {

        /// <summary>
        /// Raised for an item arriving in any slot added through AddSlot, with the slot as sender;
        /// it is relayed from each slot's own OnItemReceived.
        /// </summary>
        public event EventHandler OnAnySlotItemReceived;

        private List<TItemSlot> slotList;

        /// <summary>
        /// Holds a list of ItemSlots
        /// </summary>
        public ItemSlotContainer() {
            slotList = new List<TItemSlot>();
        }

        /// <summary>
        /// Returns all the ItemSlots
        /// </summary>
        public List<TItemSlot> GetSlotList() {
            // Returns the live list, not a copy, so adding or removing here bypasses the
            // OnItemReceived forwarding and DestroySelf.
            return slotList;
        }

        /// <summary>
        /// Attempt to return a slot near the requested position
        /// </summary>
        public TItemSlot GetSlotNear(Vector3 position, float maxDistance = 1f) {
            // First match in list order wins, not the closest slot; null when no slot lies within
            // maxDistance.
            foreach (TItemSlot itemSlot in slotList) {
                if (Vector3.Distance(itemSlot.position, position) <= maxDistance) {
                    return itemSlot;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the amount of ItemSlots in here
        /// </summary>
        public int GetSlotAmount() {
            return slotList.Count;
        }

        /// <summary>
        /// Returns a slot after reserving it
        /// </summary>
        public TItemSlot ReserveSlot(TItemSlotItem item) {
            // Tries slots in list order and stops at the first that accepts the reservation; null
            // when every slot refuses or the list is empty.
            foreach (TItemSlot itemSlot in slotList) {
                if (itemSlot.TryReserveSlot(item)) {
                    return itemSlot;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the amount of slots that have an item in them or are reserved
        /// </summary>
        public int GetItemCountInSlotOrReserved() {
            int count = 0;
            foreach (TItemSlot itemSlot in slotList) {
                if (itemSlot.ContainsAnyItemOrReservedItem()) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Remove this slot from here
        /// </summary>
        public void RemoveSlot(TItemSlot itemSlot) {
            slotList.Remove(itemSlot);
            // The slot leaves the list before it is destroyed, so no lookup here can return it
            // afterwards.
            itemSlot.DestroySelf();
        }

        /// <summary>
        /// Adds a Slot by creating it at this position
        /// </summary>
        public TItemSlot AddSlot(Vector3 position) {
            TItemSlot newItemSlot = new TItemSlot();
            newItemSlot.position = position;
            return AddSlot(newItemSlot);
        }

        /// <summary>
        /// Adds an existing slot
        /// </summary>
        public TItemSlot AddSlot(TItemSlot slot) {
            slotList.Add(slot);
            // The forwarding lambda is never unsubscribed, so a removed slot that still raises
            // OnItemReceived keeps firing OnAnySlotItemReceived.
            slot.OnItemReceived += (object sender, EventArgs e) => {
                OnAnySlotItemReceived?.Invoke(sender, e);
            };
            return slot;
        }

        /// <summary>
        /// Try to get the Slot that has the Weapon with the highest durability
        /// </summary>
        public TItemSlot GetSlotHighestDurability() {
            TItemSlot highestDurabilitySlot = null;
            foreach (TItemSlot itemSlot in slotList) {
                // Empty slots and items that are not available are skipped, so the result is null
                // when nothing qualifies.
                if (!itemSlot.HasItemInSlot()) continue;

                if (!itemSlot.item.GetParkItem().IsAvailable()) continue;

                if (highestDurabilitySlot == null) {
                    highestDurabilitySlot = itemSlot;
                } else {
                    // Strict greater-than keeps the earliest slot on ties, e.g. two items at 0.8
                    // durability return the first one listed.
                    if (itemSlot.item.GetParkItem().GetVItem().GetDurabilityPercent() > highestDurabilitySlot.item.GetParkItem().GetVItem().GetDurabilityPercent()) {
                        highestDurabilitySlot = itemSlot;
                    }
                }
            }
            return highestDurabilitySlot;
        }

        /// <summary>
        /// Try to get the Slot that has the Weapon with the highest durability
        /// </summary>
        public TItemSlot GetSlotWithItemTypeHighestDurability(V_Item.Type itemType) {
            TItemSlot highestDurabilitySlot = null;
            foreach (TItemSlot itemSlot in slotList) {
                if (!itemSlot.HasItemInSlot()) continue;

                if (!itemSlot.item.GetParkItem().IsAvailable()) continue;

                // Same as GetSlotHighestDurability but counts only items of the requested type;
                // ties keep the earlier slot.
                if (itemSlot.item.GetParkItem().GetItemType() == itemType) {
                    if (highestDurabilitySlot == null) {
                        highestDurabilitySlot = itemSlot;
                    } else {
                        if (itemSlot.item.GetParkItem().GetVItem().GetDurabilityPercent() > highestDurabilitySlot.item.GetParkItem().GetVItem().GetDurabilityPercent()) {
                            highestDurabilitySlot = itemSlot;
                        }
                    }
                }
            }
            return highestDurabilitySlot;
        }

        /// <summary>
        /// Tries to get the Slot that contains this WeaponItem or has it reserved
        /// </summary>
        public TItemSlot GetSlotWithItem(TItemSlotItem item) {
            foreach (TItemSlot itemSlot in slotList) {
                if (itemSlot.ContainsItemOrReservedItem(item)) {
                    return itemSlot;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries to take the Weapon from the Slot that has it
        /// </summary>
        public TItemSlot TakeItemFromSlot(TItemSlotItem item) {
            foreach (TItemSlot itemSlot in slotList) {
                // Only matches an item actually in a slot; a slot that merely reserved it is not
                // touched, unlike GetSlotWithItem.
                if (itemSlot.ContainsItem(item)) {
                    // This Slot already has this exact Weapon
                    itemSlot.RemoveItem(item);
                    return itemSlot;
                }
            }
            return null;
        }



        private SaveObject GetSaveObject() {
            return new SaveObject {
                slotListSave = MyUtils.Save_List_Json<TItemSlot>(slotList, itemSlot => itemSlot.Save()),
            };
        }

        public string Save() {
            SaveObject saveObject = GetSaveObject();
            return JsonUtility.ToJson(saveObject);
        }

        /// <summary>
        /// Loaded slots are appended to the existing ones, so loading into a non-empty container
        /// keeps the old slots as well.
        /// </summary>
        public void Load(string saveJson, Func<string, TItemSlot> LoadItemSlotFunc) {
            SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

            // Default Load Slot function
            if (LoadItemSlotFunc == null) LoadItemSlotFunc = save => {
                TItemSlot itemSlot = new TItemSlot();
                itemSlot.Load(save);
                return itemSlot;
            };

            // Every loaded slot goes through AddSlot so its item-received event is forwarded like
            // a freshly created slot.
            List<TItemSlot> itemSlotList = MyUtils.Load_List_Json<TItemSlot>(saveObject.slotListSave, save => LoadItemSlotFunc(save));
            foreach (TItemSlot itemSlot in itemSlotList) {
                AddSlot(itemSlot);
            }
        }

        /// <summary>
        /// JsonUtility only serializes Serializable types with public fields, so the slot list is
        /// stored as a single nested JSON string.
        /// </summary>
        [Serializable]
        private struct SaveObject {
            public string slotListSave;
        }
    }

}
