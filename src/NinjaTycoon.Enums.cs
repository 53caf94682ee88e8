/*
 * Names each kind of building the game can place, as one enum that the rest of the NinjaTycoon
 * partial class shares.
 */
using UnityEngine;

public static partial class NinjaTycoon {
    public enum BuildingType {
        GoldMine,
        HouseWorker,
        HouseNinja,
        WoodGenerator,
        TrainingField,
        HarvestStone,
        HarvestIron,
        Library,
        Blacksmith,
        Inspire,
        Hospital,
        Tower,
        BuildersHut,
        ConstructionArea,
        SpecialTrainingField,
    }
}
