/*
 * Names the events passed to IGameHandlerLogic.Event_Callback, each with an explicit value running
 * from 0 to 66 in declaration order.
 */
namespace myNameSpace {

    public enum Event_Trigger {
        /// <summary>
        /// Many entries come in pairs, where the _Late member takes the next value; for example
        /// Time_Tick is 2 and Time_Tick_Late is 3.
        /// </summary>
        First_Tick = 0,
        First_Tick_Late = 1,
        Time_Tick = 2,
        Time_Tick_Late = 3,
        /// <summary>
        /// The 2, 5 and 10 suffixes are only part of the name; the enum stores no interval.
        /// </summary>
        Time_Tick_2 = 4,
        Time_Tick_2_Late = 5,
        Time_Tick_5 = 6,
        Time_Tick_5_Late = 7,
        Time_Tick_10 = 8,
        Time_Tick_10_Late = 9,
        Time_Tick_30FPS = 10,
        Time_Tick_30FPS_Late = 11,
        /// <summary>
        /// The five unscaled timers, 12 to 16, have no _Late partners.
        /// </summary>
        Time_60FPS_Unscaled = 12,
        Time_10FPS_Unscaled = 13,
        Time_5FPS_Unscaled = 14,
        Time_1FPS_Unscaled = 15,
        Time_50ms_Unscaled = 16,
        /// <summary>
        /// The spawn triggers follow the same base-then-_Late pairing, from 17 to 20.
        /// </summary>
        SquadReinforcementsSpawn = 17,
        SquadReinforcementsSpawn_Late = 18,
        CapturePointDefendersSpawn = 19,
        CapturePointDefendersSpawn_Late = 20,
        CapturePointTaken = 21,
        /// <summary>
        /// The four unit-death variants, 22 to 25, differ by name only; any details can travel in
        /// the callback's object argument.
        /// </summary>
        UnitDied = 22,
        UnitDied_ByPlayer = 23,
        UnitDied_ByHero = 24,
        UnitDied_By = 25,
        ResourcesChanged = 26,
        Resources_Harvested = 27,
        Resources_Building_Depleted = 28,
        Building_Demolished = 29,
        Building_DamagedToDeath = 30,
        ExtraCapturePoint_Destroyed = 31,
        Hero_Died = 32,
        Hero_Duel_Started = 33,
        Hero_Duel_Ended = 34,
        Army_Depleted = 35,
        Map_Time_Over = 36,
        Map_Over = 37,
        Combo_Complete = 38,
        SquadSetMoveTo = 39,
        GameState_GoldChanged = 40,
        /// <summary>
        /// Overmap_ names cover 41 to 59, while 61 to 63 use an Overmap prefix with no underscore.
        /// </summary>
        Overmap_RoamerDiedInOvermapBattle = 41,
        Overmap_RoamerReinforcedNode = 42,
        Overmap_RoamerSpawned = 43,
        Overmap_RockSpawned = 44,
        Overmap_RockDestroyed = 45,
        Overmap_BuildingSpawned = 46,
        Overmap_BuildingDiedInOvermapBattle = 47,
        Overmap_BuildingBuilt = 48,
        Overmap_BuildingUpgraded = 49,
        Overmap_ConvoyDiedInOvermapBattle = 50,
        Overmap_ConvoyReachedDestination = 51,
        Overmap_ConvoySpawned = 52,
        Overmap_HeroReinforcedNode = 53,
        Overmap_HeroSpawned = 54,
        Overmap_NodeUpgraded = 55,
        Overmap_NodeDead = 56,
        Overmap_NodeRepaired = 57,
        Overmap_Battle_Start = 58,
        Overmap_Battle_End = 59,
        Castle_TakenOver = 60,
        OvermapNodeReinforcementsIncoming = 61,
        OvermapNodeReinforcementsDied = 62,
        OvermapHero_ChangedTarget = 63,
        Window_HeroOrders_OrderingHero = 64,
        HasIncomingReinforcements = 65,
        /// <summary>
        /// Values are explicit, so a new member needs its own number, such as 67, and moving lines
        /// leaves existing values unchanged.
        /// </summary>
        InputSubmit = 66,
    }
}
