/*
 * Keeps the park's own record of stored items, of completed buildings grouped by type, and of
 * smaller placed objects such as ground tiles and waiting queue pieces, and saves and restores
 * each one as JSON through Unity's JsonUtility. ItemsHandler holds a flat item list that other
 * handlers query for items to fetch, repair or remove; on load it queues transport tasks that
 * carry transportable park items to a warehouse with a free slot. BuildingsHandler keeps one list
 * per BuildingType in a static dictionary, registers each added building's footprint with
 * Park.buildingManager and answers lookups such as the closest open building or a matching arena.
 * ParkPlacedObjectHandler keeps a flat list and a per-type dictionary, and AddObject and
 * TryRemoveObject update both together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace BattleRoyaleTycoon {

    public static partial class Park {

        /* 
         * Park Item Handler
         * */
        public partial class ItemsHandler : Item.IItemsHandler {




            /// <summary>
            /// Serializable so JsonUtility writes its public field; the item list is stored as a
            /// JSON string nested inside this outer JSON object.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public string itemListSave;
            }
            /// <summary>
            /// Each item is turned into its own save string by Item.Save_Static, and MyUtils packs
            /// the results into a single string.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject {
                    itemListSave = MyUtils.Save_List_Json(itemList, Item.Save_Static)
                };
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                // Replaces the whole item list with the loaded one, so items held before Load are
                // dropped from this handler. Each item is rebuilt with this handler as its owner,
                // and OnItemAdded is not raised for them.
                itemList = MyUtils.Load_List_Json(saveObject.itemListSave, save => Item.Load_Static(save, this));


                for (int i = 0; i < itemList.Count; i++) {
                    Item item = itemList[i];
                    // Loaded items are marked available again, the same state AddItem gives a new
                    // item.
                    item.SetAvailable(true);
                    // Only when this instance is the park's registered handler are its
                    // transportable items sent on to warehouses.
                    if (item.GetItemsHandler() == Park.itemsHandler && item.CanBeTransported()) {
                        TransportManager.EnqueueTask(
                            () => {
                                if (item.CanBeTransported()) {

                                    Warehouse warehouse = Warehouse.BuildingComplete.GetClosestWarehouseWithEmptySlot(item.GetPosition());
                                    // A warehouse may be found but still refuse a new item, so
                                    // CanAddItem is checked as well before a task is built.
                                    if (warehouse == null || !warehouse.itemSlotContainer.CanAddItem()) {
                                        return null;
                                    }


                                    // The returned task takes the item and hands it to the
                                    // warehouse's AddItem when it arrives.
                                    return TransportManager.Task.ItemToPosition.CreateTakeAndAdd(item, warehouse.itemSlotContainer.AddItem);
                                } else {
                                    return null;
                                }
                            }
                        );
                    }
                }

            }
      



            /// <summary>
            /// Wraps a visual item in a new Item owned by this handler, marks it available, stores
            /// it and raises OnItemAdded with the item as sender. Calling it twice with the same
            /// V_Item creates two separate Items.
            /// </summary>
            public Item AddItem(V_Item vItem) {
                Item item = new Item(vItem, this);
                item.SetAvailable(true);
                itemList.Add(item);

                OnItemAdded?.Invoke(item, EventArgs.Empty);

                return item;
            }

            /// <summary>
            /// Returns the first item in list order that has the requested type, is not already
            /// owned by the target handler, still has durability above zero and can be transported.
            /// Returns null if none qualifies. For example, with items [Pistol at 0 durability,
            /// Pistol at 0.5], a request for Pistol skips the first and returns the second.
            /// </summary>
            public Item RequestItem(V_Item.Type itemType, Item.IItemsHandler toItemsHandler) {
                foreach (Item item in itemList) {
                    if (item.GetItemType() != itemType) continue;
                    // Skips items the requester already holds, so an item is never handed back to
                    // its own owner.
                    if (item.GetItemsHandler() == toItemsHandler) continue;
                    if (item.GetVItem().GetDurabilityPercent() <= 0f) continue;

                    if (item.CanBeTransported()) {
                        return item;
                    }
                }
                return null;
            }
            /// <summary>
            /// Removes only the first transportable item of the given type and reports whether one
            /// was found. The list is modified inside the loop, which works because the method
            /// returns right after the removal.
            /// </summary>
            public bool TryRemoveItem(V_Item.Type itemType) {
                for (int i = 0; i < itemList.Count; i++) {
                    Item item = itemList[i];
                    if (item.GetItemType() == itemType && item.CanBeTransported()) {

                        // Steps run in this order: release the item from its slot, mark it
                        // unavailable, drop it from the list, then hide its visual. No event is
                        // raised for the removal.
                        item.TakeItemFromSlot();
                        item.SetAvailable(false);

                        itemList.Remove(item);

                        item.GetVItem().HideVisual();


                        return true;
                    }
                }
                return false;
            }
            public int GetItemCount() {
                return itemList.Count;
            }
            /// <summary>
            /// Counts every item of the type whether or not it can be transported, unlike
            /// RequestItem.
            /// </summary>
            public int GetItemCountOfType(V_Item.Type itemType) {
                int count = 0;
                foreach (Item item in itemList) {
                    if (item.GetItemType() == itemType) {
                        count++;
                    }
                }
                return count;
            }
            /// <summary>
            /// Counts only weapons whose weapon tier equals the given tier; items that are not
            /// weapons are never counted, whatever their tier.
            /// </summary>
            public int GetItemTierCount(int tier) {
                int count = 0;
                foreach (Item item in itemList) {
                    if (V_Item.IsWeapon(item.GetItemType()) && V_Item.GetWeaponTier(item.GetItemType()) == tier) {
                        count++;
                    }
                }
                return count;
            }
            /// <summary>
            /// For items held by the park itself, nothing blocks transport; the items' own
            /// CanBeTransported calls may combine this with other checks.
            /// </summary>
            public bool CanBeTransported(Item item) {
                return true;
            }
            public void TakeItemFromSlot(Item item) {
                // Not needed
            }

            /// <summary>
            /// Fixed label used when this handler is printed or logged.
            /// </summary>
            public override string ToString() {
                return "ItemsHandler.Park";
            }

            /// <summary>
            /// Returns the first transportable item whose durability is below 1f, including items
            /// at zero that RequestItem skips. Returns null when every item is at 1f or above, or
            /// when the list is empty.
            /// </summary>
            public Item RequestItemToRepair() {
                foreach (Item item in itemList) {
                    if (item.GetVItem().GetDurabilityPercent() < 1f && item.CanBeTransported()) {
                        return item;
                    }
                }
                return null;
            }
        }


        /* 
         * Buildings Handler
         * */
        public partial class BuildingsHandler {
            
            /// <summary>
            /// Wraps subscribing to and unsubscribing from OnAddedBuilding as two delegates, so
            /// other code can attach handlers through one object.
            /// </summary>
            public MyUtils.EventHandlerClass.SubUnsubHandler OnAddedBuilding_SubUnsub;
            /// <summary>
            /// Raised by AddBuilding with the new building as sender after its footprint is
            /// registered; RemoveBuilding raises nothing.
            /// </summary>
            public event EventHandler OnAddedBuilding;


            // Dictionary containing all the buildings added to the park, in lists by each type
            private static Dictionary<BuildingType, List<BaseBuildingComplete>> buildingTypeDic;

            /// <summary>
            /// Each value is a dictionary key and gets its own list in the constructor. Custom has
            /// no case in the icon, name or cost switches and falls to their defaults. A new value
            /// also needs its own field in SaveObject to be saved.
            /// </summary>
            public enum BuildingType {
                Arena,
                Warehouse,
                Workshop,
                Bathroom,
                ShootingRange,
                FoodKiosk,
                DrinkKiosk,
                Custom,
                DuelShowdown,
                Laboratory,
                TargetPractice,
                AgilityTarget,
            }



            /// <summary>
            /// The dictionary is static, so each constructed handler replaces the shared dictionary
            /// with fresh empty lists for every BuildingType and drops the buildings held before.
            /// Because every enum value gets a list here, indexing by any BuildingType never misses
            /// a key.
            /// </summary>
            public BuildingsHandler() {
                OnAddedBuilding_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnAddedBuilding += h, h => OnAddedBuilding -= h);
                buildingTypeDic = new Dictionary<BuildingType, List<BaseBuildingComplete>>();
                foreach (BuildingType buildingType in System.Enum.GetValues(typeof(BuildingType))) {
                    buildingTypeDic[buildingType] = new List<BaseBuildingComplete>();
                }
            }




            // Returns the building type icon sprite
            public static Sprite GetBuildingTypeIcon(BuildingType buildingType) {
                // Arena, Custom and any value without its own case all return the arena icon.
                switch (buildingType) {
                case BuildingType.Arena:
                default:
                    return Assets.i.buildingIconAssets.arenaBRIcon;

                case BuildingType.FoodKiosk:
                    return Assets.i.buildingIconAssets.foodKioskIcon;

                case BuildingType.DrinkKiosk:
                    return Assets.i.buildingIconAssets.drinkKioskIcon;

                case BuildingType.Warehouse:
                    return Assets.i.buildingIconAssets.warehouseIcon;

                case BuildingType.Workshop:
                    return Assets.i.buildingIconAssets.workshopIcon;

                case BuildingType.Bathroom:
                    return Assets.i.buildingIconAssets.bathroomIcon;

                case BuildingType.ShootingRange:
                    return Assets.i.buildingIconAssets.shootingRangeIcon;

                case BuildingType.DuelShowdown:
                    return Assets.i.buildingIconAssets.duelShowdownIcon;

                case BuildingType.Laboratory:
                    return Assets.i.buildingIconAssets.laboratoryIcon;
                
                case BuildingType.TargetPractice:
                    return Assets.i.buildingIconAssets.targetPracticeIcon;
                
                case BuildingType.AgilityTarget:
                    return Assets.i.buildingIconAssets.agilityTargetIcon;
                    
                }
            }

            // Returns the building type name
            public static string GetBuildingTypeString(BuildingType buildingType) {
                // Arena, Custom and any value without its own case return the localized Arena
                // name.
                switch (buildingType) {
                case BuildingType.Arena:
                default: return BRT_Localization.GetString(BRT_Localization.Key.Arena);
                case BuildingType.FoodKiosk: return BRT_Localization.GetString(BRT_Localization.Key.FoodKiosk);
                case BuildingType.DrinkKiosk: return BRT_Localization.GetString(BRT_Localization.Key.DrinkKiosk);
                case BuildingType.Warehouse: return BRT_Localization.GetString(BRT_Localization.Key.Warehouse);
                case BuildingType.Workshop: return BRT_Localization.GetString(BRT_Localization.Key.Workshop);
                case BuildingType.Bathroom: return BRT_Localization.GetString(BRT_Localization.Key.Bathroom);
                case BuildingType.ShootingRange: return BRT_Localization.GetString(BRT_Localization.Key.ShootingRange);
                case BuildingType.DuelShowdown: return BRT_Localization.GetString(BRT_Localization.Key.DuelShowdown);
                case BuildingType.Laboratory: return BRT_Localization.GetString(BRT_Localization.Key.Laboratory);
                case BuildingType.TargetPractice: return BRT_Localization.GetString(BRT_Localization.Key.TargetPractice);
                case BuildingType.AgilityTarget: return BRT_Localization.GetString(BRT_Localization.Key.AgilityTarget);
                    
                }
            }


            // Cost of placing a new building
            public GoldCost GetNewBuildingCost(BuildingType buildingType) {
                // Arenas are priced by game mode through the other overload; passing Arena, Custom
                // or an unlisted value here logs an error and returns zero cost.
                switch (buildingType) {
                case BuildingType.Arena:
                default:
                    Debug.LogError("Wrong Function Get Arena Cost!");
                    return GoldCost.zero;
                case BuildingType.FoodKiosk:
                    return new GoldCost(100000);

                case BuildingType.DrinkKiosk:
                    return new GoldCost(100000);

                case BuildingType.Warehouse:
                    return new GoldCost(50000);

                case BuildingType.Workshop:
                    return new GoldCost(200000);

                case BuildingType.Bathroom:
                    return new GoldCost(100000);

                case BuildingType.ShootingRange:
                    return new GoldCost(200000);

                case BuildingType.DuelShowdown:
                    return new GoldCost(200000);

                case BuildingType.Laboratory:
                    return new GoldCost(400000);
                
                case BuildingType.TargetPractice:
                    return new GoldCost(200000);
                    
                case BuildingType.AgilityTarget:
                    return new GoldCost(200000);
                    
                }
            }

            /// <summary>
            /// Price rises with the game mode, from Duel at 300000 to BattleRoyale at 600000; an
            /// unlisted mode is charged the Duel price.
            /// </summary>
            public GoldCost GetNewBuildingCost(Arena.GameMode.Type arenaGameModeType) {
                switch (arenaGameModeType) {
                case Arena.GameMode.Type.Duel:
                default:
                    return new GoldCost(300000);

                case Arena.GameMode.Type.CaptureTheFlag:
                    return new GoldCost(400000);

                case Arena.GameMode.Type.TeamDeathmatch:
                    return new GoldCost(500000);

                case Arena.GameMode.Type.BattleRoyale:
                    return new GoldCost(600000);

                }
            }

            /// <summary>
            /// Searches a freshly built list of all buildings in enum order and returns the first
            /// whose manager is the same object, or null.
            /// </summary>
            public BaseBuildingComplete GetBuildingCompleteWith(BaseBuildingManager baseBuildingManager) {
                foreach (BaseBuildingComplete buildingComplete in GetFullBuildingCompleteList()) {
                    if (baseBuildingManager == buildingComplete.GetBaseBuildingManager()) {
                        return buildingComplete;
                    }
                }
                return null;
            }

            /// <summary>
            /// Buildings without a weapon type are skipped. Each building's weapon item type is
            /// reduced to its weapon type before comparing, so any building whose weapon maps to
            /// that type matches.
            /// </summary>
            public bool HasBuildingCompleteWith(V_Item.Type weaponType) {
                foreach (BaseBuildingComplete buildingComplete in GetFullBuildingCompleteList()) {
                    if (buildingComplete.buildingWeaponType != null && V_Item.GetWeaponType(buildingComplete.buildingWeaponType.GetWeaponItemType()) == weaponType) {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Uses the same match as HasBuildingCompleteWith but counts every matching building
            /// instead of stopping at the first.
            /// </summary>
            public int GetBuildingCompleteCountWith(V_Item.Type weaponType) {
                int count = 0;
                foreach (BaseBuildingComplete buildingComplete in GetFullBuildingCompleteList()) {
                    if (buildingComplete.buildingWeaponType != null && V_Item.GetWeaponType(buildingComplete.buildingWeaponType.GetWeaponItemType()) == weaponType) {
                        count++;
                    }
                }
                return count;
            }


            /// <summary>
            /// Matches the entrance object by reference through each building's manager and returns
            /// null if no building owns it.
            /// </summary>
            public BaseBuildingComplete GetBuildingCompleteWith(EntranceBuildingObject entranceBuildingObject) {
                List<BaseBuildingComplete> fullBuildingCompleteList = GetFullBuildingCompleteList();

                foreach (BaseBuildingComplete buildingComplete in fullBuildingCompleteList) {
                    EntranceBuildingObject e = buildingComplete.GetBaseBuildingManager().GetEntranceBuildingObject();
                    if (e == entranceBuildingObject) {
                        return buildingComplete;
                    }
                }
                return null;
            }


            // Returns a Perfect arena for the provided Guest Preferences
            public Arena.BuildingComplete GetPerfectArena(Guest.Preferences guestPreferences) {
                // The foreach casts each entry to Arena.BuildingComplete, so the Arena list must
                // only hold arena buildings or the cast throws. An arena counts only when size,
                // layout, weapon type and game mode all equal the guest's preferences.
                List<BaseBuildingComplete> arenaList = buildingTypeDic[BuildingType.Arena];
                foreach (Arena.BuildingComplete arenaBuildingComplete in arenaList) {
                    if (arenaBuildingComplete.GetArenaSize() == guestPreferences.arenaSize &&
                        arenaBuildingComplete.GetArenaLayout() == guestPreferences.arenaLayout &&
                        V_Item.GetWeaponType(arenaBuildingComplete.buildingWeaponType.GetWeaponItemType()) == guestPreferences.weaponType &&
                        arenaBuildingComplete.GetArenaGameModeType() == guestPreferences.gameModeType) {
                        return arenaBuildingComplete;
                    }
                }
                return null;
            }
            // Returns the first Arena with specific Arena Layout
            public Arena.BuildingComplete GetFirstArena(Arena.ArenaLayout arenaLayout) {
                // Returns the earliest added arena with this layout, or null; the same pattern
                // repeats for size and game mode below.
                List<BaseBuildingComplete> arenaList = buildingTypeDic[BuildingType.Arena];
                foreach (Arena.BuildingComplete arenaBuildingComplete in arenaList) {
                    if (arenaBuildingComplete.GetArenaLayout() == arenaLayout) {
                        return arenaBuildingComplete;
                    }
                }
                return null;
            }
            // Returns the first Arena with specific Arena Size
            public Arena.BuildingComplete GetFirstArena(Arena.ArenaSize arenaSize) {
                List<BaseBuildingComplete> arenaList = buildingTypeDic[BuildingType.Arena];
                foreach (Arena.BuildingComplete arenaBuildingComplete in arenaList) {
                    if (arenaBuildingComplete.GetArenaSize() == arenaSize) {
                        return arenaBuildingComplete;
                    }
                }
                return null;
            }
            // Returns the first Arena with specific Arena Game Mode
            public Arena.BuildingComplete GetFirstArena(Arena.GameMode.Type gameModeType) {
                List<BaseBuildingComplete> arenaList = buildingTypeDic[BuildingType.Arena];
                foreach (Arena.BuildingComplete arenaBuildingComplete in arenaList) {
                    if (arenaBuildingComplete.GetArenaGameModeType() == gameModeType) {
                        return arenaBuildingComplete;
                    }
                }
                return null;
            }


            // Returns the first building of type "buildingType"
            public BaseBuildingComplete GetFirstBuildingComplete(BuildingType buildingType) {
                // Lists grow in the order AddBuilding is called, so index 0 is the earliest added
                // building of that type still present.
                if (buildingTypeDic[buildingType].Count >= 1) {
                    return buildingTypeDic[buildingType][0];
                }
                return null;
            }

            // Returns the full list of added buildings
            public List<BaseBuildingComplete> GetFullBuildingCompleteList() {
                // Builds a new list on every call by concatenating the per-type lists in enum
                // order, so callers can change it without touching the handler's own lists, at the
                // cost of a full copy each time.
                List<BaseBuildingComplete> fullList = new List<BaseBuildingComplete>();
                foreach (BuildingType buildingType in System.Enum.GetValues(typeof(BuildingType))) {
                    fullList.AddRange(buildingTypeDic[buildingType]);
                }
                return fullList;
            }

            // Returns if buildingType is capable of solving "needType"
            public bool CanBuildingSolveNeed(Guest.Need.Type needType, BuildingType buildingType) {
                // Excitement and any need type without its own case are routed to the excitement
                // check.
                switch (needType) {
                case Guest.Need.Type.Excitement:
                default:
                    return CanBuildingSolveExcitement(buildingType);

                case Guest.Need.Type.Hunger:
                    return CanBuildingSolveHunger(buildingType);

                case Guest.Need.Type.Thirst:
                    return CanBuildingSolveThirst(buildingType);

                case Guest.Need.Type.Bladder:
                    return CanBuildingSolveBladder(buildingType);

                }
            }
            // Returns if buildingType is capable of solving Excitement
            public bool CanBuildingSolveExcitement(BuildingType buildingType) {
                // Five building types count as excitement sources; Warehouse, Workshop, Laboratory
                // and Custom solve no need.
                return buildingType == BuildingType.Arena ||
                    buildingType == BuildingType.ShootingRange ||
                    buildingType == BuildingType.DuelShowdown ||
                    buildingType == BuildingType.TargetPractice ||
                    buildingType == BuildingType.AgilityTarget;
            }
            // Returns if buildingType is capable of solving Hunger
            public bool CanBuildingSolveHunger(BuildingType buildingType) {
                return buildingType == BuildingType.FoodKiosk;
            }
            // Returns if buildingType is capable of solving Thirst
            public bool CanBuildingSolveThirst(BuildingType buildingType) {
                return buildingType == BuildingType.DrinkKiosk;
            }
            // Returns if buildingType is capable of solving Bladder
            public bool CanBuildingSolveBladder(BuildingType buildingType) {
                return buildingType == BuildingType.Bathroom;
            }

            // Adds Building Complete
            public void AddBuilding(BuildingType buildingType, BaseBuildingComplete buildingComplete) {
                // Adds without a duplicate check, so adding the same building twice puts it in the
                // list twice. The footprint from lower-left to upper-right is then registered with
                // the park's building manager, and only after that do OnAddedBuilding subscribers
                // run.
                buildingTypeDic[buildingType].Add(buildingComplete);

                BaseBuildingManager baseBuildingManager = buildingComplete.GetBaseBuildingManager();
                Park.buildingManager.AddParkBuildingObject(baseBuildingManager.GetLowerLeftPosition(), baseBuildingManager.GetUpperRightPosition(), buildingComplete);

                OnAddedBuilding?.Invoke(buildingComplete, EventArgs.Empty);
            }
            // Removes Building Complete
            public void RemoveBuilding(BuildingType buildingType, BaseBuildingComplete buildingComplete) {
                // The building type passed in must be the one used in AddBuilding, or the list
                // removal finds nothing while the footprint is still removed from the grid.
                // List.Remove drops only the first occurrence.
                buildingTypeDic[buildingType].Remove(buildingComplete);

                BaseBuildingManager baseBuildingManager = buildingComplete.GetBaseBuildingManager();
                Park.buildingManager.RemoveParkBuildingObject(baseBuildingManager.GetLowerLeftPosition(), baseBuildingManager.GetUpperRightPosition(), buildingComplete);
            }


            // Returns all Building Complete
            public List<BaseBuildingComplete> GetBuildingCompleteList() {
                return GetFullBuildingCompleteList();
            }
            // Returns all Building Complete with Building Type
            public List<BaseBuildingComplete> GetBuildingCompleteList(BuildingType buildingType) {
                // Returns the handler's own live list, not a copy; adding to or removing from it
                // changes the handler's contents directly.
                return buildingTypeDic[buildingType];
            }
            // Returns all Building Complete with Building Type
            public List<T> GetBuildingCompleteList<T>(BuildingType buildingType, Func<BaseBuildingComplete, T> convertFunc) {
                // Applies the converter to each building of the type in list order and returns a
                // new list of the results.
                List<T> list = new List<T>();
                foreach (BaseBuildingComplete buildingComplete in buildingTypeDic[buildingType]) {
                    list.Add(convertFunc(buildingComplete));
                }
                return list;
            }



            // Returns the closest Building Complete that is Open
            public BaseBuildingComplete GetClosestOpenForGuests(BuildingType buildingType, Vector3 position, Func<BaseBuildingComplete, bool> validateBuildingFunc = null) {
                // Adds an IsOpenForGuests requirement to the optional filter; when the filter is
                // null, being open is the only test.
                return GetClosest(buildingType, position, baseBuildingComplete => {
                    return validateBuildingFunc == null ?
                        baseBuildingComplete.IsOpenForGuests() :
                        baseBuildingComplete.IsOpenForGuests() && validateBuildingFunc(baseBuildingComplete);
                });
            }

            // Returns the closest Building Complete
            public BaseBuildingComplete GetClosest(BuildingType buildingType, Vector3 position, Func<BaseBuildingComplete, bool> validateBuildingFunc = null) {
                // Distance is measured from the given position to each building's waiting queue
                // entrance, so every candidate that passes the filter must have a waiting queue.
                // Only a strictly smaller distance replaces the current pick, so ties keep the
                // earlier building. For example, with entrances at distances 5 and 3 the second
                // building wins; an empty or fully filtered list returns null.
                List<BaseBuildingComplete> buildingCompleteList = GetBuildingCompleteList(buildingType);
                BaseBuildingComplete closestBuildingComplete = null;
                foreach (BaseBuildingComplete buildingComplete in buildingCompleteList) {
                    if (validateBuildingFunc != null && !validateBuildingFunc(buildingComplete)) {
                        continue;
                    }

                    if (closestBuildingComplete == null) {
                        closestBuildingComplete = buildingComplete;
                    } else {
                        if (Vector3.Distance(position, buildingComplete.GetWaitingQueue().GetEntrancePosition()) <
                            Vector3.Distance(position, closestBuildingComplete.GetWaitingQueue().GetEntrancePosition())) {
                            closestBuildingComplete = buildingComplete;
                        }
                    }
                }
                return closestBuildingComplete;
            }

            // Returns the Building Complete with specific Waiting Queue
            public BaseBuildingComplete GetBuildingCompleteWithWaitingQueue(WaitingQueue waitingQueue) {
                // Buildings without a waiting queue are skipped before their queue is read. A miss
                // logs an error and returns null.
                foreach (BaseBuildingComplete baseBuildingComplete in GetFullBuildingCompleteList()) {
                    if (!baseBuildingComplete.HasWaitingQueue()) continue;
                    if (baseBuildingComplete.GetWaitingQueue() == waitingQueue) {
                        return baseBuildingComplete;
                    }
                }
                Debug.LogError("Could not find Building with Waiting Queue " + waitingQueue + "!");
                return null;
            }



            /// <summary>
            /// One JSON string per building class; each is produced and read by that class's static
            /// SaveAllBuildings and LoadAllBuildings.
            /// </summary>
            [Serializable]
            private struct SaveObject {
                public string arenaBuildingSave;
                public string bathroomBuildingSave;
                public string shootingRangeBuildingSave;
                public string foodKioskSave;
                public string drinkKioskSave;
                public string warehouseSave;
                public string duelShowdownSave;
                public string targetPracticeSave;
                public string workshopSave;
                public string laboratorySave;
                public string agilityTargetSave;
            }

            /// <summary>
            /// Static because each building class saves its own buildings; this only gathers the
            /// eleven strings into one object.
            /// </summary>
            private static SaveObject GetSaveObject() {
                return new SaveObject {
                    arenaBuildingSave = Arena.BuildingComplete.SaveAllBuildings(),
                    bathroomBuildingSave = Bathroom.BuildingComplete.SaveAllBuildings(),
                    shootingRangeBuildingSave = ShootingRange.BuildingComplete.SaveAllBuildings(),
                    foodKioskSave = FoodKiosk.BuildingComplete.SaveAllBuildings(),
                    drinkKioskSave = DrinkKiosk.BuildingComplete.SaveAllBuildings(),
                    warehouseSave = Warehouse.BuildingComplete.SaveAllBuildings(),
                    duelShowdownSave = DuelShowdown.BuildingComplete.SaveAllBuildings(),
                    targetPracticeSave = TargetPractice.BuildingComplete.SaveAllBuildings(),
                    workshopSave = Workshop.BuildingComplete.SaveAllBuildings(),
                    laboratorySave = Laboratory.BuildingComplete.SaveAllBuildings(),
                    agilityTargetSave = AgilityTarget.BuildingComplete.SaveAllBuildings()
                    
                };
            }
            public static string SaveAllBuildings() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            public static void LoadAllBuildings(string saveJson) {
                // A field missing from the JSON comes back as its default value when deserialized.
                // The classes are loaded in a fixed order, starting with arenas and ending with
                // agility targets.
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);

                Arena.BuildingComplete.LoadAllBuildings(saveObject.arenaBuildingSave);
                Bathroom.BuildingComplete.LoadAllBuildings(saveObject.bathroomBuildingSave);
                ShootingRange.BuildingComplete.LoadAllBuildings(saveObject.shootingRangeBuildingSave);
                FoodKiosk.BuildingComplete.LoadAllBuildings(saveObject.foodKioskSave);
                DrinkKiosk.BuildingComplete.LoadAllBuildings(saveObject.drinkKioskSave);
                Warehouse.BuildingComplete.LoadAllBuildings(saveObject.warehouseSave);
                DuelShowdown.BuildingComplete.LoadAllBuildings(saveObject.duelShowdownSave);
                TargetPractice.BuildingComplete.LoadAllBuildings(saveObject.targetPracticeSave);
                Workshop.BuildingComplete.LoadAllBuildings(saveObject.workshopSave);
                Laboratory.BuildingComplete.LoadAllBuildings(saveObject.laboratorySave);
                AgilityTarget.BuildingComplete.LoadAllBuildings(saveObject.agilityTargetSave);
            }




            // Interface for classes that require a queue and building logic
            public interface IQueueBuildingManager {
                /// <summary>
                /// Lets code reach a building's queue and its logic through one interface without
                /// knowing the concrete building class.
                /// </summary>
                WaitingQueue GetWaitingQueue();
                IBuildingLogic GetBuildingLogic();
            }

        }

        /* 
         * Handles Placed Objects that are not Building Complete
         * */
        public partial class ParkPlacedObjectHandler {
            /// <summary>
            /// Same subscribe and unsubscribe wrapper as in BuildingsHandler, here for
            /// OnObjectAdded.
            /// </summary>
            public MyUtils.EventHandlerClass.SubUnsubHandler OnObjectAdded_SubUnsub;
            public event EventHandler OnObjectAdded;


            /// <summary>
            /// Every placed object appears both here and in its type's list in
            /// parkPlacedObjectListDic; all add and remove paths must update both.
            /// </summary>
            private List<ParkPlacedObject> parkPlacedObjectList;
            /// <summary>
            /// Keyed by the placed object type enum; the constructor fills a list for every value,
            /// so lookups never miss a key.
            /// </summary>
            private Dictionary<Type, List<ParkPlacedObject>> parkPlacedObjectListDic;

            public ParkPlacedObjectHandler() {
                OnObjectAdded_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(h => OnObjectAdded += h, h => OnObjectAdded -= h);
                parkPlacedObjectList = new List<ParkPlacedObject>();
                parkPlacedObjectListDic = new Dictionary<Type, List<ParkPlacedObject>>();
                foreach (Type type in System.Enum.GetValues(typeof(Type))) {
                    parkPlacedObjectListDic[type] = new List<ParkPlacedObject>();
                }
            }


            /// <summary>
            /// Returns the live list for that type, not a copy.
            /// </summary>
            public List<ParkPlacedObject> GetParkPlacedObjectList(Type type) {
                return parkPlacedObjectListDic[type];
            }


            /// <summary>
            /// Files the object under its own reported type and in the flat list, then raises
            /// OnObjectAdded with the object as sender.
            /// </summary>
            public void AddObject(ParkPlacedObject parkPlacedObject) {
                parkPlacedObjectListDic[parkPlacedObject.GetPlacedObjectType()].Add(parkPlacedObject);
                parkPlacedObjectList.Add(parkPlacedObject);
                OnObjectAdded?.Invoke(parkPlacedObject, EventArgs.Empty);
            }


            /// <summary>
            /// Places a queue piece only if the waiting queue manager accepts the cell as a valid
            /// connection; AddWaitingQueue below skips that check.
            /// </summary>
            public bool TryAddWaitingQueue(MyUtils.PosXY_Int quadrantPosition) {
                if (Park.waitingQueueManager.IsPositionValidWaitingQueueConnection(quadrantPosition)) {
                    AddWaitingQueue(quadrantPosition);
                    return true;
                }
                return false;
            }

            public void AddWaitingQueue(MyUtils.PosXY_Int quadrantPosition) {
                AddObject(new ParkPlacedObject.WaitingQueue(quadrantPosition));
            }

            /// <summary>
            /// Walks the rectangle x first, then y, and adds a tile only on cells that are valid
            /// and empty; other cells are skipped without notice. For example, base (2,3) and size
            /// (2,2) try (2,3), (2,4), (3,3), (3,4). A size of zero or less adds nothing.
            /// </summary>
            public void AddGroundTile(MyUtils.PosXY_Int baseQuadrantPosition, MyUtils.PosXY_Int quadrantSize) {
                for (int x = 0; x < quadrantSize.x; x++) {
                    for (int y = 0; y < quadrantSize.y; y++) {
                        MyUtils.PosXY_Int quadrantPosition = baseQuadrantPosition + new MyUtils.PosXY_Int(x, y);
                        if (Park.buildingManager.IsValidAndEmptyWithSize(quadrantPosition, new MyUtils.PosXY_Int(1, 1))) {
                            AddObject(new ParkPlacedObject.GroundTile(quadrantPosition));
                        }
                    }
                }
            }


            /// <summary>
            /// A cell held by a completed building is handed to that building's own Demolish, and
            /// only if CanDemolish allows it. Any other park object is removed from the grid and
            /// then from both lists. Returns false for empty cells, objects that are not park
            /// objects, or removals that are refused.
            /// </summary>
            public bool TryRemoveObject(MyUtils.PosXY_Int quadrantPosition) {
                BuildingObject buildingObject = Park.buildingManager.GetBuildingObject(quadrantPosition);
                if (buildingObject is ParkBuildingObject) {
                    ParkBuildingObject parkBuildingObject = buildingObject as ParkBuildingObject;
                    if (parkBuildingObject.GetParkBuildingInfo() is ParkBuildingInfo.BuildingComplete) {
                        BaseBuildingComplete baseBuildingComplete = (parkBuildingObject.GetParkBuildingInfo() as ParkBuildingInfo.BuildingComplete).baseBuildingComplete;
                        if (baseBuildingComplete.CanDemolish()) {
                            baseBuildingComplete.Demolish();
                            return true;
                        }
                    } else {
                        ParkPlacedObject placedObject = GetParkPlacedObject(parkBuildingObject);
                        if (placedObject.CanRemove()) {
                            placedObject.RemoveObject();
                            parkPlacedObjectList.Remove(placedObject);
                            parkPlacedObjectListDic[placedObject.GetPlacedObjectType()].Remove(placedObject);
                            return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Linear search by reference through the flat list; returns null when no placed object
            /// links to that building object.
            /// </summary>
            private ParkPlacedObject GetParkPlacedObject(ParkBuildingObject parkBuildingObject) {
                foreach (ParkPlacedObject parkPlacedObject in parkPlacedObjectList) {
                    if (parkPlacedObject.buildingObject == parkBuildingObject) {
                        return parkPlacedObject;
                    }
                }
                return null;
            }


            /// <summary>
            /// Picks up to 100 random ground tiles; Random.Range with ints excludes its upper
            /// bound, so the index stays between 0 and Count minus 1. The first tile whose cell
            /// passes IsValidWithSize gives its world position. If there are no tiles, or all 100
            /// picks fail, fromPosition is returned unchanged.
            /// </summary>
            public Vector3 GetRandomGroundTilePosition(Vector3 fromPosition) {
                List<ParkPlacedObject> groundTileList = parkPlacedObjectListDic[Type.GroundTile];
                if (groundTileList != null && groundTileList.Count > 0) {
                    for (int i = 0; i < 100; i++) {
                        ParkPlacedObject groundTileObject = groundTileList[UnityEngine.Random.Range(0, groundTileList.Count)];
                        if (Park.buildingManager.IsValidWithSize(groundTileObject.quadrantPosition, new MyUtils.PosXY_Int(1, 1))) {
                            return Park.buildingManager.GetBuildingWorldPosition(groundTileObject.quadrantPosition);
                        }
                    }

                }

                return fromPosition;
            }


            #region Save
            /// <summary>
            /// Each placed object writes its own save string through ParkPlacedObject.Save_Static,
            /// and they are packed into one field.
            /// </summary>
            private SaveObject GetSaveObject() {
                return new SaveObject() {
                    parkPlacedObjectListSave = MyUtils.Save_List_Json(parkPlacedObjectList, ParkPlacedObject.Save_Static),
                };
            }

            public string Save() {
                return JsonUtility.ToJson(GetSaveObject());
            }
            /// <summary>
            /// Loaded objects are added on top of whatever this handler already holds; the lists
            /// are not cleared first.
            /// </summary>
            public void Load(string saveJson) {
                SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
                List<ParkPlacedObject> placedObjectList = MyUtils.Load_List_Json(saveObject.parkPlacedObjectListSave, ParkPlacedObject.Load_Static);
                foreach (ParkPlacedObject parkPlacedObject in placedObjectList) {
                    // Environment objects are passed to the park environment instead of AddObject,
                    // so this path does not put them in this handler's lists or raise
                    // OnObjectAdded for them.
                    if (parkPlacedObject is BRT_ParkEnvironment.EnvironmentObject) {
                        BRT_ParkEnvironment.instance.AddEnvironmentObject(parkPlacedObject as BRT_ParkEnvironment.EnvironmentObject);
                    } else {
                        // Going through AddObject keeps both collections in step and raises
                        // OnObjectAdded once per loaded object.
                        AddObject(parkPlacedObject);
                    }
                }
            }
            #endregion


            #region Inner Classes
            public abstract partial class ParkPlacedObject {
                /// <summary>
                /// Grid cell the object occupies; RemoveObject and GetBaseSaveObject both use it.
                /// </summary>
                public MyUtils.PosXY_Int quadrantPosition;
                /// <summary>
                /// Link to the grid object; TryRemoveObject finds the placed object by matching
                /// this reference.
                /// </summary>
                public ParkBuildingObject buildingObject;

                /// <summary>
                /// Decides which per-type list the handler files this object under, so it must
                /// return the same value on add and on remove.
                /// </summary>
                public abstract Type GetPlacedObjectType();


                protected ParkPlacedObject() { }

                /// <summary>
                /// Base removal only clears the grid cell at quadrantPosition; the handler removes
                /// the object from its lists afterwards.
                /// </summary>
                public virtual void RemoveObject() {
                    Park.buildingManager.RemoveBuilding(quadrantPosition);
                }
                /// <summary>
                /// Objects can always be removed unless a subclass overrides this.
                /// </summary>
                public virtual bool CanRemove() {
                    return true;
                }


                /// <summary>
                /// Fills the shared quadrantPosition part of a save so each subclass's Save only
                /// adds its own fields.
                /// </summary>
                protected BaseSaveObject GetBaseSaveObject() {
                    return new BaseSaveObject() {
                        quadrantPosition = quadrantPosition
                    };
                }
                public abstract string Save();

            }
            #endregion
        }





    }

}
