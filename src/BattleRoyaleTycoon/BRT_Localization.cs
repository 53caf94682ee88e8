/*
 * Gives Battle Royale Tycoon's texts typed keys instead of free strings. A Key is turned into its
 * lookup name and handed, with any arguments, to Localization.GetText, so every park text goes
 * through the same lookup as the rest of the game.
 */
namespace BattleRoyaleTycoon {
    /// <summary>
    /// Battle Royale Tycoon's own texts, kept in the same language files as Localization's under
    /// the names "BRT.Key".
    /// </summary>
    public static class BRT_Localization {

        /// <summary>
        /// Members are used by name, not by number: GetString builds the lookup name from
        /// key.ToString(). Renaming a member changes which entry is found, while reordering members
        /// changes nothing here.
        /// </summary>
        public enum Key {
            AchieveNumParkRating, AchievedNumParkRating, ActivelyDeveloping, AddWorker, AgilityTarget, Any,
            Arena, AssignNumWorkersToBuilding, Balanced, Barrel, Bathroom, Bladder, Bottle, BuildBuilding,
            Building, BuildingMustBeClosed, BuiltNumArenas, BuiltNumBuildings, BuyItem, BuyNumWeapons,
            CanNotMakeBuildingBigger, CanNotMakeBuildingSmaller, CaptureTheFlag, ChestWall, Closed, Closing,
            Cone, Cost, Crate, DecreaseCost, Demolish, DrinkKiosk, DroppedItem, Duel, DuelShowdown, EarnNum,
            Energy, EnteredBuilding, EnteredWaitingQueue, EntertainNumGuests, EntertainNumGuestsInBuilding,
            Entrance, Epic, Excitement, Exit, Flag, Flashbang, FoodKiosk, FragGrenade, FullyRepairNumItems,
            GameMode, GameModeObjects, GoingToWaitingQueue, GrabbedItem, Great, GuestsInside, HappinessEvent,
            HealthPack, HighWall, HireNumWorkers, HiredNumWorkers, Hunger, IncreaseCost, InsideBuilding,
            ItemSlot, ItemSlotIsNotEmpty, ItemSlots, Laboratory, Large, Layout, LeavingPark, LeftBuilding,
            LeftQueue, MaximumPlayerCountReached, Medium, MustBePlacedAlongWall,
            MustRemoveQueueBeforeRemovingEntrance, NumGuestsEntertained, NumGuestsInsidePark,
            NumGuestsVisitedTotal, Open, OpenBuilding, ParkSize, Pistol, Pistol_2, Pistol_3,
            PlaceAllSpawnPoints, PlaceBothBasePositions, PlaceFlagPosition, PlaceObject, Pole,
            PositionOccupied, Queue, QueueWaitTime, QueuingForBuilding, RemoveWorker, ResearchResearchName,
            ResearchSpeed, Rifle, Rifle_2, Rifle_3, ShootingRange, Shotgun, Shotgun_2, Shotgun_3, Size,
            Small, SpawnPositions, T_ArenaLayoutTooClosed, T_ArenaLayoutTooOpen, T_ArenaPerfectGameMode,
            T_ArenaPerfectLayout, T_ArenaPerfectPreferences, T_ArenaPerfectSize, T_BuildingAppealing,
            T_BuildingBad, T_BuildingBland, T_BuildingCantAfford, T_BuildingExcellent, T_BuildingExpensive,
            T_BuildingGood, T_BuildingGreatValue, T_BuildingHasWayTooManyItems, T_BuildingHorrible,
            T_BuildingLoveItems, T_BuildingShouldHaveMoreItems, T_BuildingTooExpensive,
            T_CantFindPlaceBladder, T_CantFindPlaceBoredom, T_CantFindPlaceHunger, T_CantFindPlaceThirst,
            T_EntryParkFamous, T_EntryParkKnown, T_GettingTired, T_ItemBadDurability,
            T_ItemExcellentDurability, T_ItemHighQuality, T_ItemTerribleDurability, T_LeavingHappy,
            T_LeavingUnhappy, T_LoveThisWeapon, T_LowBladder, T_LowCash, T_LowExcitement, T_LowHunger,
            T_LowThirst, T_ManyBuildingsFavoriteWeapon, T_NoArenaPerfectPreferences,
            T_NoBuildingsFavoriteWeapon, T_ParkAreaBland, T_ParkAreaClean, T_ParkAreaDirty,
            T_ParkAreaPleasant, T_ParkAreaTooCrowded, T_ParkAreaVeryDirty, T_ParkEnjoying,
            T_ParkExcellentRating, T_ParkGoodRating, T_ParkGreatRating, T_ParkHating, T_TooTiredGoingHome,
            T_VeryLowBladder, T_VeryLowExcitement, T_VeryLowHunger, T_VeryLowThirst,
            T_WaitingQueueLooksTooLong, T_WaitingQueueQuick, T_WaitingQueueTooLong, T_WaitingQueueWayTooLong,
            T_WorkersReallyFriendly, T_ZeroCash, TargetLane, TargetPractice, TeamDeathmatch, Thirst,
            TooFewTransporters, WaitingQueue, WalkingAround, Walls, Warehouse, Weapon, WeaponType, Workbench,
            Worker, Workers, Workshop
        }

        /// <summary>
        /// Concatenation calls Key.ToString(), so Key.Pistol_2 looks up "BRT.Pistol_2". The args go
        /// to GetText unchanged, and a call with no args passes an empty array.
        /// </summary>
        public static string GetString(Key key, params string[] args) {
            return Localization.GetText("BRT." + key, args);
        }
    }
}
