/*
 * Keeps items in a set of positioned slots and keeps each slot stocked. When a slot is added,
 * loaded or emptied, a transport task is queued that requests an item of requestItemType from
 * Park.itemsHandler and delivers it into that exact slot. itemList tracks the held items alongside
 * itemSlotContainer. The pending request for each slot is stored in requeuestItemQueuedTaskDic so
 * it can be cancelled when the slot is removed or the container is destroyed. Received items are
 * marked busy, and after destruction freed slots are no longer refilled while held items are sent
 * to warehouses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon
{
	public class SimpleItemSlotContainer : Park.Item.IItemsHandler
	{
		public event EventHandler OnAnySlotItemReceived;

		private string name;
		public ItemSlotContainer<SimpleSlot, SimpleItem> itemSlotContainer;

		private List<SimpleItem> itemList;
		private V_Item.Type requestItemType;
		/// <summary>
		/// Holds one entry per slot created through AddSlot. TryRemoveSlot indexes it directly, so
		/// passing a slot without an entry throws KeyNotFoundException.
		/// </summary>
		private Dictionary<SimpleSlot, QueuedTask<TransportManager.Task>> requeuestItemQueuedTaskDic;
		private bool isDestroyed;


		public SimpleItemSlotContainer(string name)
		{
			this.name = name;

			// The request delegate reads this field when its task runs, so SetRequestItemType also
			// affects queued requests whose delegate has not yet run.
			requestItemType = V_Item.Type.Pistol;
			itemSlotContainer = new ItemSlotContainer<SimpleSlot, SimpleItem>();
			itemList = new List<SimpleItem>();
			requeuestItemQueuedTaskDic = new Dictionary<SimpleSlot, QueuedTask<TransportManager.Task>>();

			itemSlotContainer.OnAnySlotItemReceived += ItemSlotContainer_OnAnySlotItemReceived;
		}

		public void SetRequestItemType(V_Item.Type itemType)
		{
			requestItemType = itemType;
		}

		public void DestroySelfAndDropAllItems()
		{
			// Set first because TakeItemFromSlot checks it and skips requesting a replacement once
			// destroyed.
			isDestroyed = true;

			foreach (SimpleSlot simpleSlot in requeuestItemQueuedTaskDic.Keys)
			{
				TransportManager.TryCancelQueuedTask(requeuestItemQueuedTaskDic[simpleSlot]);
			}

			for (int i = 0; i < itemList.Count; i++)
			{
				SimpleItem ibItem = itemList[i];
				// Clears the busy timer set in ItemSlotContainer_OnAnySlotItemReceived before the
				// move is queued.
				ibItem.ClearBusyCannotBeTransportedTickTimer();

				Park.Item parkItem = ibItem.GetParkItem();

				// The task returns null when the item cannot be transported or no warehouse has a
				// free slot, and in that case no move is created.
				TransportManager.EnqueueTask(delegate() {
					if (parkItem.CanBeTransported())
					{
						Warehouse closestWarehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(parkItem.GetPosition());
						if (closestWarehouse == null || !closestWarehouse.itemSlotContainer.CanAddItem())
						{
							return null;
						}

						return TransportManager.Task.ItemToPosition.CreateTakeAndAdd<SimpleItem>(parkItem, closestWarehouse.itemSlotContainer.AddItem);
					}
					else
					{
						return null;
					}
				});
			}
		}


		protected virtual void ItemSlotContainer_OnAnySlotItemReceived(object sender, EventArgs e)
		{
			SimpleSlot ibItemSlot = sender as SimpleSlot;
			// Marks the newly received item busy with a timer of 200.
			ibItemSlot.item.GetParkItem().SetBusyCannotBeTransportedTickTimer(200);
			
			OnAnySlotItemReceived?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void RequestItem(SimpleSlot simpleSlot)
		{
			// Replaces any earlier task stored for this slot. The delivery callback puts the item
			// into this slot and returns it, and the delegate returns null when Park.itemsHandler
			// has no item to give.
			requeuestItemQueuedTaskDic[simpleSlot] = TransportManager.EnqueueTask(delegate() {
				Park.Item parkItem = Park.itemsHandler.RequestItem(requestItemType, this);
				if (parkItem != null)
				{
					return TransportManager.Task.ItemToPosition.CreateTakeAndAdd<SimpleItem>(parkItem, delegate(Park.Item p) {
						AddItem(p, simpleSlot);
						return simpleSlot;
					});
				}
				return null;
			});
		}

		public int GetSlotAmount()
		{
			return itemSlotContainer.GetSlotAmount();
		}

		public SimpleSlot GetSlotNear(Vector3 position, float maxDistance = 1f)
		{
			return itemSlotContainer.GetSlotNear(position, maxDistance);
		}

		public bool TryRemoveSlot(SimpleSlot simpleSlot)
		{
			// The slot is removed only if its pending request could be cancelled; otherwise it
			// stays and false is returned.
			if (TransportManager.TryCancelQueuedTask(requeuestItemQueuedTaskDic[simpleSlot]))
			{
				RemoveSlot(simpleSlot);
				return true;
			}

			return false;
		}

		void RemoveSlot(SimpleSlot simpleSlot)
		{
			itemSlotContainer.RemoveSlot(simpleSlot);
		}

		public SimpleSlot AddSlot(Vector3 position)
		{
			SimpleSlot slot = itemSlotContainer.AddSlot(position);
			requeuestItemQueuedTaskDic[slot] = null;
			AddSlot(slot);

			return slot;
		}
		void AddSlot(SimpleSlot slot)
		{
			RequestItem(slot);
		}

		public void AddItem(Park.Item parkItem, SimpleSlot slot)
		{
			parkItem.SetItemHandler(this);

			SimpleItem ibItem = new SimpleItem(parkItem);
			itemList.Add(ibItem);

			// The item is already in itemList even if the reservation fails, in which case only an
			// error is logged.
			bool addedSlot = slot.TryReserveSlot(ibItem);
			if (!addedSlot)
			{
				Debug.LogError("Item was added but slot already busy!");
			}
		}

		public SimpleSlot AddItem(Park.Item parkItem)
		{
			parkItem.SetItemHandler(this);

			SimpleItem ibItem = new SimpleItem(parkItem);
			itemList.Add(ibItem);

			// Takes any free slot; a null result is still returned to the caller after the error
			// is logged.
			SimpleSlot slot = itemSlotContainer.ReserveSlot(ibItem);
			if (slot == null)
			{
				Debug.LogError("Item was added but there's no available slot!");
			}

			return slot;
		}


		public bool CanAddItem()
		{
			// Compares held items with the slot count, so 4 slots holding 3 items gives true.
			return itemList.Count < itemSlotContainer.GetSlotAmount();
		}

		SimpleItem GetItem(Park.Item parkItem)
		{
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.GetParkItem() == parkItem)
				{
					return ibItem;
				}
			}
			return null;
		}

		public SimpleSlot GetSlotWithItem(SimpleItem item)
		{
			return itemSlotContainer.GetSlotWithItem(item);
		}

		public SimpleItem GetAvailableItemToUse(V_Item.Type itemType)
		{
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.IsAvailable())
				{
					return ibItem;
				}
			}
			return null;
		}

		public SimpleItem GetAvailableItemToUseWithDurability(float minDurabilityPercent)
		{
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.IsAvailable() && ibItem.GetVItem().GetDurabilityPercent() >= minDurabilityPercent)
				{
					return ibItem;
				}
			}
			return null;
		}

		public SimpleItem GetAvailableItemToUseWithDurability(V_Item.Type itemType, float minDurabilityPercent)
		{
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.IsAvailable() && ibItem.GetVItem().GetDurabilityPercent() >= minDurabilityPercent)
				{
					return ibItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Among available items of itemType at or above the minimum, keeps the most durable. The
		/// strict comparison keeps the earlier item on ties, so durabilities 0.4, 0.7 and 0.7 with
		/// minimum 0.5 pick the first 0.7.
		/// </summary>
		public SimpleItem GetBestAvailableItemToUseWithDurability(V_Item.Type itemType, float minDurabilityPercent)
		{
			SimpleItem bestIbItem = null;
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.IsAvailable() && ibItem.GetVItem().GetDurabilityPercent() >= minDurabilityPercent && ibItem.GetItemType() == itemType)
				{
					if (bestIbItem == null)
					{
						bestIbItem = ibItem;
					} else
					{
						if (ibItem.GetVItem().GetDurabilityPercent() > bestIbItem.GetVItem().GetDurabilityPercent())
						{
							bestIbItem = ibItem;
						}
					}
				}
			}

			return bestIbItem;
		}

		public SimpleItem GetBestAvailableItemToUseWithDurability(float minDurabilityPercent)
		{
			SimpleItem bestIbItem = null;
			foreach (SimpleItem ibItem in itemList)
			{
				if (ibItem.IsAvailable() && ibItem.GetVItem().GetDurabilityPercent() >= minDurabilityPercent)
				{
					if (bestIbItem == null)
					{
						bestIbItem = ibItem;
					}
					else
					{
						if (ibItem.GetVItem().GetDurabilityPercent() > bestIbItem.GetVItem().GetDurabilityPercent())
						{
							bestIbItem = ibItem;
						}
					}
				}
			}

			return bestIbItem;
		}

		public bool TestItemDurabilitySendAway(SimpleItem item, float minDurabilityPercent)
		{
			// An item exactly at the minimum stays; only lower ones are handed to
			// HandleLowDurabilityItem.
			if (item.GetParkItem().GetVItem().GetDurabilityPercent() < minDurabilityPercent)
			{
				TransportManager.HandleLowDurabilityItem(item.GetParkItem());
				return true;
			}

			return false;
		}



		public bool CanBeTransported(Park.Item parkItem)
		{
			SimpleItem ibItem = GetItem(parkItem);
			if (ibItem == null)
			{
				Debug.LogError("ParkItem does not exist here!");
			}

			// Returns true in every case; the lookup only logs an error when the item is not held
			// here.
			return true;
		}

		public void TakeItemFromSlot(Park.Item parkItem)
		{
			SimpleItem ibItem = GetItem(parkItem);
			if (ibItem == null)
			{
				Debug.LogError("ParkItem does not exist here!");
			}
			itemList.Remove(ibItem);

			SimpleSlot slot = itemSlotContainer.TakeItemFromSlot(ibItem);

			// Checks that itemList and the slot container still agree after the removal, counting
			// reserved slots as filled.
			if (itemList.Count != itemSlotContainer.GetItemCountInSlotOrReserved())
			{
				Debug.LogError("itemList and itemSlotContainer contents don't match!");
			}


			// The freed slot requests a replacement unless the container has been destroyed.
			if (!isDestroyed)
				RequestItem(slot);
		}

		public override string ToString()
		{
			return "ItemsHandler." + name;
		}

		SaveObject GetSaveObject()
		{
			return new SaveObject
			{
				itemSlotContainerSave = itemSlotContainer.Save()
			};
		}

		public string Save()
		{
			return JsonUtility.ToJson(GetSaveObject());
		}

		public void Load(string saveJson)
		{
			SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
			// itemList is not part of the save. After the slots are restored, each one queues a
			// fresh request to be refilled.
			itemSlotContainer.Load(saveObject.itemSlotContainerSave, null);

			foreach (SimpleSlot simpleSlot in itemSlotContainer.GetSlotList())
			{
				AddSlot(simpleSlot);
			}
		}

		[Serializable]
		private struct SaveObject
		{
			public string itemSlotContainerSave;
		}
	}
}
