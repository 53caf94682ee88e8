// Namespaces the files import that hold nothing the game uses.
namespace AStarPathfinding { }
namespace BattleLib { }
namespace CodeHelpers { }
namespace CodeMonkeyRewiredInput { }
namespace ExtensionMethods { }
namespace Helper { }
namespace myNameSpace.Util.Speaker { }
namespace myUtility { }
namespace NodePathfinding { }
namespace Park.BuildingsHandlers.QueueBuilding.QueueBuildingMoveToDefault { }
namespace Park.TriggersSystem.States { }
namespace V_Animation { }
namespace V_MapTileSystem { }
namespace WallSystem { }
