/*
 * Runs item transport: park items are taken from their slots and turned into tasks that carry them
 * to a reserved slot, and registered workers receive these tasks from one shared TaskSystem.
 * AddWorker attaches a transporter AI to each worker and keeps the worker and transporter together
 * in workerTupleList. The WorkerHolder built in Init reads that same list instance. Init must run
 * before adding workers, enqueuing tasks or loading; Save stores only worker ids, and Load re-adds
 * those workers through AddWorker.
 */
namespace BattleRoyaleTycoon {
    public static class TransportManager {
        public class Task : TaskBase {
            public class ItemToPosition : Task {
                public System.Action<V_ItemHolder> GrabItemAction;
                public System.Action DropItemAction;
                /// <summary>
                /// Both positions are copied when the task is created; in CreateTakeAndAdd,
                /// fromPosition is read after the item has left its old slot.
                /// </summary>
                public UnityEngine.Vector3 fromPosition;
                public UnityEngine.Vector3 toPosition;


                /// <summary>
                /// Only logs an error when the item can't be transported, and then carries on
                /// anyway. The item is taken from its current slot before AddItemFunc reserves the
                /// target slot; it stays unavailable until it is dropped there, so no sale or other
                /// slot takes it while its new slot holds only the reservation.
                /// </summary>
                public static ItemToPosition CreateTakeAndAdd<TItemSlotItem>(Park.Item parkItem, System.Func<Park.Item, ItemSlot<TItemSlotItem>> AddItemFunc) where TItemSlotItem : class, IHasParkItem {
                    if (!parkItem.CanBeTransported()) {
                        UnityEngine.Debug.LogError("Park Item cannot be transported! " + parkItem.GetItemsHandler());
                    }

                    parkItem.TakeItemFromSlot();
                    parkItem.SetAvailable(false);
                    ItemSlot<TItemSlotItem> itemSlot = AddItemFunc(parkItem);

                    ItemToPosition itemToPosition = Create(parkItem, itemSlot);
                    return itemToPosition;
                }

                /// <summary>
                /// Builds a task for an item whose target slot is already reserved; the delegates
                /// capture parkItem and itemSlot, so the same item and slot are used whenever the
                /// carrier grabs and drops it.
                /// </summary>
                public static ItemToPosition Create<TItemSlotItem>(Park.Item parkItem, ItemSlot<TItemSlotItem> itemSlot) where TItemSlotItem : class, IHasParkItem {
                    ItemToPosition itemToPosition = new ItemToPosition {
                        GrabItemAction = delegate (V_ItemHolder itemHolder) {
                            parkItem.GrabItem(itemHolder);
                        },
                        DropItemAction = delegate () {
                            // The slot gets the reserved item, available again, before the item is
                            // dropped at that slot's position.
                            parkItem.SetAvailable(true);
                            itemSlot.ReceiveReservedItem(parkItem);
                            parkItem.DropItem(itemSlot.position);
                        },
                        fromPosition = parkItem.GetPosition(),
                        toPosition = itemSlot.position,
                    };
                    return itemToPosition;
                }

            }

        }





        /// <summary>
        /// Shared by reference with the WorkerHolder, so adding or removing here changes what
        /// WorkerHolder counts and searches.
        /// </summary>
        private static System.Collections.Generic.List<WorkerTuple> workerTupleList;
        private class WorkerTuple {
            public Worker worker;
            public V_ObjectLogic_WorkerTransporter workerTransporter;
        }


        private static TaskSystem<Task> taskSystem;
        /// <summary>
        /// Given to every added worker through SetWorkerHolder; GetWorkerAvailable casts it back to
        /// WorkerHolder, so it must keep holding the instance Init creates.
        /// </summary>
        public static IWorkerHolder workerHolder;


        /// <summary>
        /// Afterwards the list, task system and holder are null, so adding workers or tasks fails
        /// until Init runs.
        /// </summary>
        public static void CleanUp() {
            workerTupleList = null;
            taskSystem = null;
            workerHolder = null;
        }

        public static void Init() {
            CleanUp();
            workerTupleList = new System.Collections.Generic.List<WorkerTuple>();
            taskSystem = new TaskSystem<Task>();
            workerHolder = new WorkerHolder(workerTupleList);
        }




        [System.Serializable]
        private struct SaveObject {
            public string workersSave;
        }
        /// <summary>
        /// Each worker is written as the string form of its SaveId; transporters are not saved and
        /// are rebuilt on load.
        /// </summary>
        private static SaveObject GetSaveObject() {
            return new SaveObject() {
                workersSave = MyUtils.Save_List_Json(workerTupleList, delegate (WorkerTuple workerTuple) {
                    return "" + workerTuple.worker.SaveId();
                })
            };
        }
        public static string Save() {
            return UnityEngine.JsonUtility.ToJson(GetSaveObject());
        }

        /// <summary>
        /// Each id is parsed with int.Parse, so a non-numeric entry throws FormatException. Loaded
        /// workers are appended without clearing the current list, so run Init first to get a fresh
        /// list.
        /// </summary>
        public static void Load(string saveJson) {
            SaveObject saveObject = UnityEngine.JsonUtility.FromJson<SaveObject>(saveJson);

            System.Collections.Generic.List<Worker> loadedWorkerList = MyUtils.Load_List_Json<Worker>(saveObject.workersSave,
                delegate (string save) {
                    return Worker.LoadId(int.Parse(save));
                });

            foreach (Worker worker in loadedWorkerList) {
                AddWorker(worker);
            }
        }

        /// <summary>
        /// The tuple is stored before StartTransporter runs, so WorkerHolder already counts the
        /// worker when it starts transporting.
        /// </summary>
        public static void AddWorker(Worker worker) {
            worker.SetWorkerHolder(workerHolder);
            V_Object vObject = worker.GetVObject();
            V_ObjectLogic_WorkerTransporter workerTransporter = new V_ObjectLogic_WorkerTransporter(
                vObject,
                vObject.GetLogic<V_ItemHolder>(),
                vObject.GetLogic<V_ObjectWalkerAnimated>(),
                vObject.GetLogic<V_AnimationSystem.V_UnitAnimation>(),
                worker); 

            worker.AddAILogic(workerTransporter, Park.pathfinding);

            WorkerTuple workerTuple = new WorkerTuple {
                worker = worker,
                workerTransporter = workerTransporter,
            };
            workerTupleList.Add(workerTuple);

            workerTransporter.StartTransporter(worker.GetPosition());
        }

        /// <summary>
        /// The i-- after RemoveAt keeps the index on the element that shifted into place, so every
        /// tuple for this worker is removed, adjacent duplicates included; each transporter is
        /// detached from the worker's AI before its tuple is dropped.
        /// </summary>
        public static void RemoveWorker(Worker worker) {
            worker.SetWorkerHolder(null);
            for (int i = 0; i < workerTupleList.Count; i++) {
                if (workerTupleList[i].worker == worker) {
                    worker.RemoveAILogic(workerTupleList[i].workerTransporter);
                    workerTupleList.RemoveAt(i);
                    i--;
                }
            }
        }


        // Task System
        public static bool TryCancelQueuedTask(QueuedTask<Task> queuedTask) {
            // A null task counts as not dequeued and is passed on to CancelQueuedTask; a task
            // already handed out is left alone and false is returned.
            if(queuedTask == null || !queuedTask.HasDequeuedTask()) {
                // Was not dequeued
                CancelQueuedTask(queuedTask);
                return true;
            } else {
                // Already dequeued, cannot cancel!
                return false;
            }
        }

        public static void CancelQueuedTask(QueuedTask<Task> queuedTask) {
            taskSystem.CancelQueuedTask(queuedTask);
        }


        public static QueuedTask<Task> EnqueueTask(System.Func<Task> TryGetTaskFunc) {
            return taskSystem.EnqueueTask(TryGetTaskFunc);
        }

        /// <summary>
        /// CreateTakeAndAdd takes the item and reserves its slot right away; only the carrying
        /// waits until a worker receives the task.
        /// </summary>
        public static void AddTask_ItemToPosition<TItemSlotItem>(Park.Item parkItem, System.Func<Park.Item, ItemSlot<TItemSlotItem>> AddItemFunc) where TItemSlotItem : class, IHasParkItem {
            // Take this park item and move it to
            Task.ItemToPosition itemTask = Task.ItemToPosition.CreateTakeAndAdd(parkItem, AddItemFunc);
            taskSystem.AddTask(itemTask);
        }

        public static void ReAddIncompleteTask(Task task) {
            taskSystem.AddTask(task);
        }





        // Handle Item
        public static void HandleLowDurabilityItem(Park.Item parkItem) {
            // All three checks must pass; otherwise nothing is queued and the item is left where
            // it is.
            Warehouse warehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(parkItem.GetPosition());
            if (warehouse != null && parkItem.CanBeTransported() && warehouse.itemSlotContainer.CanAddItem()) {
                // Warehouse available
                AddTask_ItemToPosition(parkItem, warehouse.itemSlotContainer.AddItem);
            } else {
                // No Warehouse available
            }
        }

        // Order to transport
        public static void RequestOrder(V_ObjectLogic_WorkerTransporter workerTransporter) {
            // Whatever RequestNextTask returns, including no task, is passed to the transporter
            // unchanged.
            Task nextTask = taskSystem.RequestNextTask();
            workerTransporter.ExecuteOrder(nextTask);
        }

        // Worker Holder
        public static bool NeedsWorker() {
            return workerHolder.NeedsWorker();
        }
        public static int GetWorkerAmount() {
            return workerHolder.GetWorkerAmount();
        }
        public static Worker GetWorkerAvailable() {
            // Throws InvalidCastException if workerHolder was replaced by another IWorkerHolder.
            return ((WorkerHolder)workerHolder).GetWorkerAvailable();
        }



        /// <summary>
        /// Lets workers report back to TransportManager: it always accepts workers, never hands one
        /// out through TryRemoveAnyWorker or IsWorkerAvailable, and reads the static worker list
        /// for counts and lookups.
        /// </summary>
        private class WorkerHolder : IWorkerHolder {
            private System.Collections.Generic.List<WorkerTuple> workerTupleList;

            public WorkerHolder(System.Collections.Generic.List<WorkerTuple> workerTupleList) {
                this.workerTupleList = workerTupleList;
            }

            public bool NeedsWorker() {
                return true;
            }

            public bool CanAddWorker() {
                return true;
            }

            /// <summary>
            /// TransportManager.AddWorker already stores the tuple, so nothing is added here.
            /// </summary>
            public void AddWorker(Worker worker) {
                // Already added internally
            }

            /// <summary>
            /// Stops the transporter of each matching tuple, then TransportManager.RemoveWorker
            /// clears the holder, detaches the AI and drops the tuples; removal comes after the
            /// loop because removing inside foreach would throw.
            /// </summary>
            public void RemoveWorker(Worker worker) {
                foreach (WorkerTuple workerTuple in workerTupleList) {
                    if (workerTuple.worker == worker) {
                        workerTuple.workerTransporter.StopBeingTransporter();
                    }
                }
                TransportManager.RemoveWorker(worker);
            }

            public bool TryRemoveAnyWorker(out Worker worker) {
                worker = null;
                return false;
            }

            public bool IsWorkerAvailable(Worker worker) {
                return false;
            }

            /// <summary>
            /// Returns the first worker, in list order, whose transporter reports it can stop; null
            /// when none can.
            /// </summary>
            public Worker GetWorkerAvailable() {
                foreach (WorkerTuple workerTuple in workerTupleList) {
                    if (workerTuple.workerTransporter.CanStopBeingTransporter()) {
                        return workerTuple.worker;
                    }
                }
                return null;
            }

            /// <summary>
            /// Counts every registered worker, busy or not.
            /// </summary>
            public int GetWorkerAmount() {
                return workerTupleList.Count;
            }
        }

    }
}
