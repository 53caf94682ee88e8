/*
 * Lookup context handed to the arena's building manager during loading. It carries the arena and
 * its building, turns saved integer ids back into spawn positions, item spawn positions, placed
 * items and environment objects through the arena's handlers, and turns the first two kinds back
 * into ids when saving.
 */
using CodeMonkey;
using CodeMonkey.Utils;
using UnityEngine;

namespace BattleRoyaleTycoon {
    /*
     * Arena
     * */
    public partial class Arena : IReceiveGuests, IWorkerHolder, IHasEntranceAndExitPositions, Park.BuildingsHandler.IBuildingLogic, IQueueBuildingManager_Building {

        private class ObjectReferences : BaseObjectReferences {
            public Arena arena;
            public Arena.BuildingComplete arenaBuildingComplete;

            public ObjectReferences() { }

            public Slot GetSlot(int id) {
                return null;
            }

            public ItemsHandler.ItemSpawnPosition GetItemSpawnPosition(int id) {
                return arena.itemsHandler.LoadSpawnPositionId(id);
            }

            /// <summary>
            /// Pairs with GetItemSpawnPosition: the id returned here is the value
            /// LoadSpawnPositionId later resolves, and the SpawnPosition pair below works the same
            /// way.
            /// </summary>
            public static int SaveId(ItemsHandler.ItemSpawnPosition itemSpawnPosition) {
                return itemSpawnPosition.SaveId();
            }

            public ArenaSpawnPositions.SpawnPosition GetSpawnPosition(int id) {
                return arena.GetArenaSpawnPositions().LoadId(id);
            }

            public static int SaveId(ArenaSpawnPositions.SpawnPosition spawnPosition) {
                return spawnPosition.SaveId();
            }
            
            public ArenaPlacedItem GetArenaPlacedItem(int id) {
                return arena.arenaPlacedItemsHandler.LoadArenaPlacedItemId(id);
            }

            public EnvironmentObject GetEnvironmentObject(int id) {
                return arena.environmentHandler.LoadEnvironmentObjectId(id);
            }
        }
    }
}
