/*
 * Runs one arena fight. The constructor subscribes to every guest's shoot event and starts each
 * guest's fight, passing this handler and the death callback. Update then advances the fight clock
 * and samples living guests' positions into the map usage grid. Guests call back into the query
 * methods to pick move targets, nearby items, health packs and grenades, to get hit chances and
 * line-of-fire checks, and to be dazzled by flashbangs. Move targets come from the desire map,
 * padded with edge points computed once at start. Game-mode subclasses override movement,
 * targeting, death handling and item dropping, and reuse the protected grid and guest list.
 */
using UnityEngine;
using System;
using CodeMonkey.Utils;
using System.Collections.Generic;
using System.Linq;
using static BattleRoyaleTycoon.Park;

namespace BattleRoyaleTycoon {
    public partial class Arena {

        /// <summary>
        ///  Logic for each arena fight (deathmatch battle royale etc.)
        /// </summary>
        private partial class ArenaFightHandler {
            /// <summary>
            /// Grid of arena quadrants. It is read for edge points, walkability, shooting lines and
            /// cover, and it is shared with the game-mode subclasses.
            /// </summary>
            protected BuildingQuadrantSystem buildingQuadrantSystem;
            /// <summary>
            /// Centers of empty edge quadrants, filled once by CalculateSidePositionList and used
            /// to pad a short desire list.
            /// </summary>
            private List<Vector3> sidesPositionList;
            private ItemsHandler itemsHandler;
            /// <summary>
            /// Stored as passed rather than copied, so changes the caller makes to this list are
            /// seen here and in the subclasses.
            /// </summary>
            protected List<V_ObjectLogic_GuestArenaAI> guestArenaAIList;
            private bool isFightCompleted;
            private MapUsageQuadrantSystem mapUsageQuadrantSystem;
            /// <summary>
            /// Accumulates deltaTime toward the next 0.2 s map usage sample; the constructor sets
            /// it to 0.
            /// </summary>
            private float mapUsageQuadrantSystemTimer;
            private ArenaDesireMap arenaDesireMap;
            private ArenaPlacedItemsHandler arenaPlacedItemsHandler;

            /// <summary>
            /// Timer is updated with deltaTime, so it should represent the time since the fight started
            /// </summary>
            public float fightTimer;
            Action onFightCompleteAction;

            /// <summary>
            /// The steps run in a fixed order: placed items are started, edge points and the new
            /// map usage round are made ready, and the counters are zeroed, all before any guest
            /// begins. Guests receive this handler in BeginArenaFight, and
            /// GetRandomFurthestAwayPosition reads sidesPositionList.
            /// </summary>
            public ArenaFightHandler(BuildingQuadrantSystem buildingQuadrantSystem, ItemsHandler itemsHandler, List<V_ObjectLogic_GuestArenaAI> guestArenaAIList, Action onFightCompleteAction, MapUsageQuadrantSystem mapUsageQuadrantSystem, ArenaDesireMap arenaDesireMap, ArenaPlacedItemsHandler arenaPlacedItemsHandler) {
                this.buildingQuadrantSystem = buildingQuadrantSystem;
                this.itemsHandler = itemsHandler;
                this.guestArenaAIList = guestArenaAIList;
                this.onFightCompleteAction = onFightCompleteAction;
                this.mapUsageQuadrantSystem = mapUsageQuadrantSystem;
                this.arenaDesireMap = arenaDesireMap;
                this.arenaPlacedItemsHandler = arenaPlacedItemsHandler;

                arenaPlacedItemsHandler.StartArenaFight();

                CalculateSidePositionList();
                mapUsageQuadrantSystem.NewRound();
                this.mapUsageQuadrantSystemTimer = 0f;

                isFightCompleted = false;
                this.fightTimer = 0;

                // Each guest is subscribed to OnShoot before BeginArenaFight, so a shot fired
                // during startup is still recorded. GuestArenaAI_OnDead, which subclasses
                // override, is handed over as the death callback.
                foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                    guestArenaAI.OnShoot += GuestArenaAI_OnShoot;
                    guestArenaAI.BeginArenaFight(this, itemsHandler, GuestArenaAI_OnDead);
                }
            }

            /// <summary>
            /// For each of the four sides, scans inward one ring at a time, up to 5 rings deep.
            /// Every empty cell sampled on a ring adds its center to the list. Scanning stops at
            /// the first depth that yields any empty cell, so a side can add many points or none.
            /// </summary>
            private void CalculateSidePositionList() {
                sidesPositionList = new List<Vector3>();
                bool foundTop    = false;
                bool foundRight  = false;
                bool foundLeft   = false;
                bool foundBottom = false;
                // Left edge
                for (int x = 0; x < 5; x++) {
                    // Steps by 3 along the side and trims both ends by the depth x. With height
                    // 20, x = 0 checks y = 0, 3, ..., 18, and x = 1 checks y = 1, 4, ..., 16.
                    for (int y = x; y < buildingQuadrantSystem.GetHeight() - x; y += 3) {
                        int xx = x;
                        int yy = y;

                        BuildingSingle buildingSingle = buildingQuadrantSystem.GetSingle(xx, yy);

                        if (buildingSingle.IsEmpty()) {
                            foundTop = true;
                            sidesPositionList.Add(buildingSingle.GetCenterPosition());
                        }
                    }
                    // Breaks out only after the whole ring line has been scanned, so every empty
                    // cell at that depth is kept, not just the first one.
                    if (foundTop) {
                        break;
                    }
                }
                // Right edge
                for (int x = 0; x < 5; x++) {
                    for (int y = x; y < buildingQuadrantSystem.GetHeight() - x; y += 3) {
                        // The opposite side indexes the column at width minus depth, mirroring the
                        // first scan.
                        int xx = buildingQuadrantSystem.GetWidth() - x;
                        int yy = y;

                        BuildingSingle buildingSingle = buildingQuadrantSystem.GetSingle(xx, yy);

                        if (buildingSingle.IsEmpty()) {
                            foundRight = true;
                            sidesPositionList.Add(buildingSingle.GetCenterPosition());
                        }
                    }
                    if (foundRight) {
                        break;
                    }
                }
                // Bottom edge
                for (int x = 0; x < 5; x++) {
                    // The same scan with the axes swapped: it walks along x while the row is the
                    // depth.
                    for (int y = x; y < buildingQuadrantSystem.GetWidth() - x; y += 3) {
                        int xx = y;
                        int yy = x;

                        BuildingSingle buildingSingle = buildingQuadrantSystem.GetSingle(xx, yy);

                        if (buildingSingle.IsEmpty()) {
                            foundLeft = true;
                            sidesPositionList.Add(buildingSingle.GetCenterPosition());
                        }
                    }
                    if (foundLeft) {
                        break;
                    }
                }
                // Top edge
                for (int x = 0; x < 5; x++) {
                    for (int y = x; y < buildingQuadrantSystem.GetWidth() - x; y += 3) {
                        int xx = y;
                        int yy = buildingQuadrantSystem.GetHeight() - x;

                        BuildingSingle buildingSingle = buildingQuadrantSystem.GetSingle(xx, yy);

                        if (buildingSingle.IsEmpty()) {
                            foundBottom = true;
                            sidesPositionList.Add(buildingSingle.GetCenterPosition());
                        }
                    }
                    if (foundBottom) {
                        break;
                    }
                }
            }

            /// <summary>
            /// Logs each shot as a from-to pair in the map usage grid. The sender is cast to the
            /// guest that raised OnShoot.
            /// </summary>
            private void GuestArenaAI_OnShoot(object sender, V_ObjectLogic_GuestArenaAI.OnShootEventArgs e) {
                V_ObjectLogic_GuestArenaAI guestArenaAI = sender as V_ObjectLogic_GuestArenaAI;
                mapUsageQuadrantSystem.AddGuestShooting(guestArenaAI.GetPosition(), e.shootTargetPosition);
            }

            public virtual void Update(float deltaTime) {
                // Counts only the time passed into Update since construction.
                fightTimer += deltaTime;

                // Update the Map Usage timer
                mapUsageQuadrantSystemTimer += deltaTime;
                // Subtracting 0.2 instead of zeroing keeps the remainder. A 0.5 s frame records
                // one sample and leaves 0.3 s, so the next frame of any length records another.
                if (mapUsageQuadrantSystemTimer >= 0.2f) {
                    mapUsageQuadrantSystemTimer -= 0.2f;
                    foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                        // Dead guests are skipped, so the grid only counts time spent alive.
                        if (!guestArenaAI.IsDead()) {
                            // Alive guest, record in Map Usage
                            mapUsageQuadrantSystem.AddGuestAliveTick(guestArenaAI.GetPosition());
                        }
                    }
                }
            }

            public MapUsageQuadrantSystem GetMapUsageQuadrantSystem() {
                return mapUsageQuadrantSystem;
            }

            public List<V_ObjectLogic_GuestArenaAI> GetGuestArenaAIList() {
                return guestArenaAIList;
            }

            /// <summary>
            /// Every living guest strictly closer than 35 units is dazzled. Walls and line of sight
            /// are not considered.
            /// </summary>
            public void FlashbangExploded(Vector3 position) {
                // Dazzle guests inside the Flash range
                float dazzleRange = 35f;
                foreach (V_ObjectLogic_GuestArenaAI guestArenaAI in guestArenaAIList) {
                    if (guestArenaAI.IsDead()) {
                        // Skip dead guests
                        continue;
                    }
                    if (Vector3.Distance(guestArenaAI.GetPosition(), position) < dazzleRange) {
                        guestArenaAI.GetHitFlashbang();
                    }
                }
                // Spawn a sprite with Flash effect
                var flashWorldSprite = World_Sprite.Create(position, Vector3.one * (dazzleRange * 2 + 30), Assets.i.s_Flash, Color.white, DUEL_ARENA_SIZE_MAX_MEDIUM);
                float flashTime = .1f;
                // Counts down with the game's delta time each frame, about 0.1 s in total. It
                // returns true once the sprite is destroyed; returning false keeps it ticking.
                FunctionUpdater.Create(delegate () {
                    flashTime -= V_Main.GetDeltaTime();
                    if (flashTime <= 0f) {
                        flashWorldSprite.DestroySelf();
                        return true;
                    }
                    return false;
                });
            }

            /// <summary>
            /// Finds the nearest loose arena item within 20 units.
            /// </summary>
            public Item GetArenaItemWithinGrabRange(Vector3 position) {
                float heldRangeMax = 20f;
                return GetArenaItemToEquipWithinRange(position, heldRangeMax);
            }

            /// <summary>
            /// Uses a tighter 10 unit limit, inclusive at exactly 10, and rejects items already
            /// held by someone.
            /// </summary>
            public bool CanGrabItem(Vector3 guestPosition, Item item) {
                float heldRangeMax = 10f;
                if (!item.IsItemBeingHeld() && Vector3.Distance(guestPosition, item.GetPosition()) <= heldRangeMax) {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the first available health pack in list order within 80 units, not the
            /// closest one, or null when none qualifies.
            /// </summary>
            public ArenaPlacedItem GetArenaPlacedItemHealthPack(Vector3 position) {
                float healthPackRangeMax = 80f;
                List<ArenaPlacedItem> arenaPlacedItemList = arenaPlacedItemsHandler.arenaPlacedItemList;
                for (int i = 0; i < arenaPlacedItemList.Count; i++) {
                    ArenaPlacedItem arenaPlacedItem = arenaPlacedItemList[i];
                    if (!arenaPlacedItem.IsAvailable()) {
                        continue;
                    }
                    if (arenaPlacedItem.GetArenaPlacedItemType() != ArenaPlacedItem.Type.HealthPack) {
                        continue;
                    }
                    if (Vector3.Distance(position, arenaPlacedItem.GetPosition()) < healthPackRangeMax) {
                        return arenaPlacedItem;
                    }
                }
                return null;
            }

            /// <summary>
            /// The same first-match scan, but only available flashbangs or frag grenades within 60
            /// units count; every other type falls through the switch.
            /// </summary>
            public ArenaPlacedItem GetArenaPlacedItemOffensiveUtility(Vector3 position) {
                float offensiveUtilityRangeMax = 60f;
                List<ArenaPlacedItem> arenaPlacedItemList = arenaPlacedItemsHandler.arenaPlacedItemList;
                for (int i = 0; i < arenaPlacedItemList.Count; i++) {
                    ArenaPlacedItem arenaPlacedItem = arenaPlacedItemList[i];
                    if (!arenaPlacedItem.IsAvailable()) {
                        continue;
                    }
                    switch (arenaPlacedItem.GetArenaPlacedItemType()) {
                        case ArenaPlacedItem.Type.Flashbang:
                        case ArenaPlacedItem.Type.FragGrenade:
                            if (Vector3.Distance(position, arenaPlacedItem.GetPosition()) < offensiveUtilityRangeMax) {
                                return arenaPlacedItem;
                            }
                            break;
                    }
                }
                return null;
            }

            /// <summary>
            /// A wider 80 unit search, used to choose an item to walk to rather than one to pick
            /// up.
            /// </summary>
            public Item GetArenaItemToEquipWithinRangeOfGuest(Vector3 position) {
                float heldRangeMax = 80f;
                return GetArenaItemToEquipWithinRange(position, heldRangeMax);
            }

            /// <summary>
            /// Keeps only items that are in the arena, not held, and strictly inside the range,
            /// then returns the nearest. Ties keep the earlier item in the list, and null means
            /// nothing qualified. For example, with range 10 and items at 5 and 12 units, the item
            /// at 5 is returned.
            /// </summary>
            public Item GetArenaItemToEquipWithinRange(Vector3 position, float range)  {
                Item closestItem = null;
                List<Item> itemList = itemsHandler.GetItemList();
                for (int i = 0; i < itemList.Count; i++) {
                    Item item = itemList[i];
                    if (item.location != Item.Location.Arena) {
                        continue;
                    }
                    if (item.IsItemBeingHeld()) {
                        continue;
                    }
                    if (Vector3.Distance(item.GetPosition(), position) < range) {
                        if (closestItem == null) {
                            closestItem = item;
                        } else {
                            if (Vector3.Distance(position, item.GetPosition()) < Vector3.Distance(position, closestItem.GetPosition())) {
                                // This one is closer
                                closestItem = item;
                            }
                        }
                    }
                }
                return closestItem;
            }

            /// <summary>
            /// Default movement: flee toward one of the far desire points.
            /// </summary>
            public virtual Vector3 GetGuestMoveToPosition(V_ObjectLogic_GuestArenaAI guestArenaAI) {
                return GetRandomFurthestAwayPosition(guestArenaAI.GetPosition());
            }

            public Vector3 GetRandomFurthestAwayPosition(Vector3 startingPosition) {
                List<Vector3> desirePositionList = arenaDesireMap.GetDesirePositionList();
                // When there are fewer than 10 desire positions, the edge points are appended to
                // the list that the desire map returned.
                if (desirePositionList.Count < 10) {
                    // Not enough desires listed, add Edge points too
                    desirePositionList.AddRange(sidesPositionList);
                }
                // Sort desires furthest to closest
                for (int i = 0; i < desirePositionList.Count; i++) {
                    // Swap sort by descending distance from startingPosition. It costs quadratic
                    // time in the list size and runs on every call.
                    for (int j = i + 1; j < desirePositionList.Count; j++) {
                        if (Vector3.Distance(startingPosition, desirePositionList[j]) > Vector3.Distance(startingPosition, desirePositionList[i])) {
                            Vector3 t = desirePositionList[i];
                            desirePositionList[i] = desirePositionList[j];
                            desirePositionList[j] = t;
                        }
                    }
                }
                // Get one of the Top 10 furthest away randomly
                int maxItemsInList = Mathf.Min(10, Mathf.CeilToInt(desirePositionList.Count / 5));
                return desirePositionList[UnityEngine.Random.Range(0, maxItemsInList)];
            }

            /// <summary>
            /// A single pass for the maximum distance, with no sorting or randomness. Ties keep the
            /// earlier position.
            /// </summary>
            public Vector3 GetFurthestAwayPosition(Vector3 startingPosition) {
                List<Vector3> desirePositionList = arenaDesireMap.GetDesirePositionList();
                if (desirePositionList.Count < 10) {
                    // Not enough desires listed, add Edge points too
                    desirePositionList.AddRange(sidesPositionList);
                }
                Vector3 furthestPosition = desirePositionList[0];
                foreach (Vector3 position in desirePositionList) {
                    if (Vector3.Distance(startingPosition, position) > Vector3.Distance(startingPosition, furthestPosition)) {
                        furthestPosition = position;
                    }
                }
                return furthestPosition;
            }

            /// <summary>
            /// A uniform random point over the grid's bounding rectangle, with z left at 0.
            /// Walkability is not checked.
            /// </summary>
            public Vector3 GetRandomPositionInsideArena() {
                Vector3 lowerLeftPosition = buildingQuadrantSystem.GetLowerLeftPosition();
                Vector3 upperRightPosition = buildingQuadrantSystem.GetUpperRightPosition();
                return new Vector3(
                    UnityEngine.Random.Range(lowerLeftPosition.x, upperRightPosition.x),
                    UnityEngine.Random.Range(lowerLeftPosition.y, upperRightPosition.y)
                );
            }

            public int GetTargetHitChance(V_ObjectLogic_GuestArenaAI target, V_Item.Type weaponType) {
                // Max suffer from obstacles
                float maxRadiusCheck = 18f;
                int baseHitChance = 90;
                int minimumHitChance = 45;
                int coverHitPenalty = 7;
                // The weapon type overwrites all three values through the out parameters.
                V_Item.GetWeaponHitChance(weaponType, out baseHitChance, out minimumHitChance, out coverHitPenalty);
                int weaponHitChance = baseHitChance;

                // Try to hit the target
                // Get Arena Objects in the area to check for obstacles
                List<BuildingSingle> buildingSingleRadiusList = buildingQuadrantSystem.GetSingleRadiusList(target.GetPosition(), maxRadiusCheck);
                for (int i = 0; i < buildingSingleRadiusList.Count; i++) {
                    BuildingSingle buildingSingle = buildingSingleRadiusList[i];
                    if (!buildingSingle.IsEmpty()) {
                        Park.BuildingObject buildingObject = buildingSingle.GetObject();
                        // Only high walls and chest walls give cover, and each such quadrant in
                        // the radius subtracts the penalty once. With base 90 and penalty 7, three
                        // walls give 90 - 21 = 69.
                        if (buildingObject is ArenaWallHighBuildingObject || buildingObject is ArenaWallChestBuildingObject) {
                            weaponHitChance -= coverHitPenalty;
                        }
                    }
                }
                // Clamps at the weapon's minimum. With minimum 45, eight walls give 90 - 56 = 34,
                // which is raised to 45.
                if (weaponHitChance < minimumHitChance) {
                    weaponHitChance = minimumHitChance;
                }
                return weaponHitChance;
            }

            /// <summary>
            /// The line-of-fire and walkability checks forward straight to the grid.
            /// </summary>
            public bool CanShootOver(Vector3 from, Vector3 to) {
                return buildingQuadrantSystem.CanShootOver(from, to);
            }

            public bool CanShootCrouch(Vector3 from, Vector3 to) {
                return buildingQuadrantSystem.CanShootCrouch(from, to);
            }

            public bool CanMoveTo(Vector3 position) {
                return buildingQuadrantSystem.IsWalkable(position);
            }

            /// <summary>
            /// Try to find a Target within range of the attacker, could be null
            /// </summary>
            public virtual V_ObjectLogic_GuestArenaAI GetTargetInRange(V_ObjectLogic_GuestArenaAI attacker) {
                // Default reach of 140 units, passed to the two-argument overload.
                float maxRange = 140f;
                return GetTargetInRange(attacker, maxRange);
            }
        }
    }
}
