/*
 * Defines the objects a player places on the park grid and turns them to and from save text. Each
 * placed object saves its class name next to its base data. Load_Static reads that name back,
 * builds a WaitingQueue or GroundTile itself, and passes any other name, with the full JSON, to
 * the environment object loader. Each constructor registers a footprint with Park.buildingManager,
 * so loading an object also places it. A waiting queue also registers with
 * Park.waitingQueueManager, which must exist first.
 */
using System;
using UnityEngine;

namespace BattleRoyaleTycoon {

    public static partial class Park {

        /// <summary>
        /// Adds nothing to BaseObjectReferences; it only gives Park its own nested type of that
        /// name.
        /// </summary>
        public class ObjectReferences : BaseObjectReferences {
        }

        /// <summary>
        /// Takes the namespace-level interface of the same name under Park and adds no members.
        /// </summary>
        public interface IQueueBuildingManager_Building : global::BattleRoyaleTycoon.IQueueBuildingManager_Building {
        }

        public partial class BuildingsHandler {

            // Marks the logic object behind a Building Complete
            public interface IBuildingLogic {
            }
        }

        public partial class ParkPlacedObjectHandler {

            /// <summary>
            /// Environment values are named "Env_" + the BRT_ParkEnvironment.EnvironmentObject
            /// class name.
            /// </summary>
            public enum Type {
                /// <summary>
                /// WaitingQueue and GroundTile are the values returned by the two classes below;
                /// the Env_ values belong to environment objects.
                /// </summary>
                WaitingQueue,
                GroundTile,
                Env_Statue,
                Env_Bush,
                Env_Barrel,
                Env_Crate,
                Env_Flag,
                Env_Flag_2,
                Env_FlowerGarden,
                Env_FlowerPot,
                Env_FlowerPot_2,
                Env_FlowerPot_3,
                Env_FlowerPot_4,
                Env_Fountain,
                Env_GrassGarden,
                Env_Lamp,
                Env_Lamp_2,
                Env_Lamp_3,
                Env_Lamp_4,
                Env_Tree,
                Env_Tree_2,
                Env_Fence,
                Env_Fence_2,
            }

            [Serializable]
            private struct SaveObject {
                /// <summary>
                /// The whole list of placed objects is kept as one JSON string.
                /// </summary>
                public string parkPlacedObjectListSave;
            }

            public abstract partial class ParkPlacedObject {

                [Serializable]
                public struct BaseSaveObject {
                    /// <summary>
                    /// The grid cell the object is placed at, in quadrant units; it is the only
                    /// state the loaders below need to rebuild a queue piece or a tile.
                    /// </summary>
                    public MyUtils.PosXY_Int quadrantPosition;
                }

                [Serializable]
                private struct SaveObject {
                    /// <summary>
                    /// The runtime class name, for example "GroundTile", which Load_Static matches
                    /// against nameof.
                    /// </summary>
                    public string type;
                    public BaseSaveObject baseSaveObject;
                }

                /// <summary>
                /// GetType().Name gives the concrete class, so every subclass saves its own name
                /// without naming itself.
                /// </summary>
                protected string SaveBase() {
                    return JsonUtility.ToJson(new SaveObject { type = GetType().Name, baseSaveObject = GetBaseSaveObject() });
                }

                /// <summary>
                /// Dispatches to the object's own Save override, so a list saver needs no type
                /// switch.
                /// </summary>
                public static string Save_Static(ParkPlacedObject parkPlacedObject) {
                    return parkPlacedObject.Save();
                }

                public static ParkPlacedObject Load_Static(string saveJson) {
                    SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                    // nameof keeps these labels equal to the names SaveBase writes, so renaming a
                    // class changes both sides together.
                    switch (saveObject.type) {
                    case nameof(WaitingQueue): return new WaitingQueue(saveObject.baseSaveObject.quadrantPosition);
                    case nameof(GroundTile): return new GroundTile(saveObject.baseSaveObject.quadrantPosition);
                    // Any other name, Env_ objects included, goes on with the untouched JSON, so
                    // that loader can parse it again with its own layout.
                    default: return BRT_ParkEnvironment.EnvironmentObject.Load_Static(saveJson, saveObject.type);
                    }
                }

                public class WaitingQueue : ParkPlacedObject {
                    /// <summary>
                    /// Kept so CanRemove and RemoveObject hand the queue manager the same instance
                    /// that was registered.
                    /// </summary>
                    private ParkBuildingInfo.WaitingQueue waitingQueueBuildingInfo;

                    public WaitingQueue(MyUtils.PosXY_Int quadrantPosition) {
                        this.quadrantPosition = quadrantPosition;
                        // The info is made first, the building object is placed with a 2x2
                        // footprint, and only then does the info get its building object;
                        // registering with the queue manager comes last, once the info is
                        // complete.
                        waitingQueueBuildingInfo = new ParkBuildingInfo.WaitingQueue(quadrantPosition);
                        buildingObject = Park.buildingManager.AddParkBuildingInfo(quadrantPosition, new MyUtils.PosXY_Int(2, 2), waitingQueueBuildingInfo);
                        waitingQueueBuildingInfo.SetParkBuildingObject(buildingObject);
                        Park.waitingQueueManager.AddWaitingQueueBuildingInfo(waitingQueueBuildingInfo);
                    }

                    public override Type GetPlacedObjectType() { return Type.WaitingQueue; }

                    /// <summary>
                    /// Removal is refused whenever the queue manager refuses it for this piece.
                    /// </summary>
                    public override bool CanRemove() {
                        return Park.waitingQueueManager.CanRemove(waitingQueueBuildingInfo);
                    }

                    public override void RemoveObject() {
                        base.RemoveObject();
                        // The piece is unregistered only after the base removal has run.
                        Park.waitingQueueManager.RemoveWaitingQueueBuildingInfo(waitingQueueBuildingInfo);
                    }

                    public override string Save() { return SaveBase(); }
                }

                public class GroundTile : ParkPlacedObject {
                    public GroundTile(MyUtils.PosXY_Int quadrantPosition) {
                        this.quadrantPosition = quadrantPosition;
                        // A tile takes one cell and keeps no reference to its info, so it has no
                        // removal or save state beyond the base.
                        buildingObject = Park.buildingManager.AddParkBuildingInfo(quadrantPosition, new MyUtils.PosXY_Int(1, 1), new ParkBuildingInfo.GroundTile());
                    }

                    public override Type GetPlacedObjectType() { return Type.GroundTile; }

                    public override string Save() { return SaveBase(); }
                }
            }
        }
    }

}
