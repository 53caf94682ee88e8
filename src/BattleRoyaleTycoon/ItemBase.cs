/*
 * Wraps a Park.Item so that buildings can keep it in item slots. Every public member forwards to
 * the wrapped item, and the wrapper holds no other state. Availability, visibility and holding all
 * live on the park item and are shared with anything else that holds the same item.
 */
using UnityEngine;

namespace BattleRoyaleTycoon {

    /// <summary>
    /// An item a building keeps in its item slots: a park item, with its calls passed on.
    /// </summary>
    public abstract class ItemBase : IHasParkItem {

        /// <summary>
        /// Set only in the constructor; subclasses can reach it directly.
        /// </summary>
        protected Park.Item parkItem;

        protected ItemBase(Park.Item parkItem) {
            this.parkItem = parkItem;
        }

        /// <summary>
        /// ItemSlot.ReceiveReservedItem compares this reference to match an arriving park item with
        /// the item reserved for the slot.
        /// </summary>
        public Park.Item GetParkItem() {
            return parkItem;
        }

        public V_Item GetVItem() {
            return parkItem.GetVItem();
        }

        public V_Item.Type GetItemType() {
            return parkItem.GetItemType();
        }

        public Vector3 GetPosition() {
            return parkItem.GetPosition();
        }

        public bool IsAvailable() {
            return parkItem.IsAvailable();
        }

        public void SetAvailable(bool available) {
            parkItem.SetAvailable(available);
        }

        public void ClearBusyCannotBeTransportedTickTimer() {
            parkItem.ClearBusyCannotBeTransportedTickTimer();
        }

        public bool IsItemBeingHeld() {
            return parkItem.IsItemBeingHeld();
        }

        public void ShowVisual() {
            parkItem.ShowVisual();
        }

        public void HideVisual() {
            parkItem.HideVisual();
        }

        public void GrabItem(V_ItemHolder itemHolder) {
            parkItem.GrabItem(itemHolder);
        }

        public void DropItem() {
            parkItem.DropItem();
        }

        /// <summary>
        /// This overload passes a drop position, while the one above leaves the place to the park
        /// item.
        /// </summary>
        public void DropItem(Vector3 position) {
            parkItem.DropItem(position);
        }
    }
}
