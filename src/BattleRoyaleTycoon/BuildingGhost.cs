using UnityEngine;
using CodeMonkey.Utils;
using static BattleRoyaleTycoon.Park;
using PosXY_Int = MyUtils.PosXY_Int;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// A see-through square that follows the mouse on the park grid, the size of what the active
    /// build tool places. One ghost at a time; only the caller that showed it can hide it.
    /// </summary>
    public static class BuildingGhost {

        public enum GhostType {
            Entrance,
            Exit,
            SingleSquare,
        }

        public interface IGhostCaller {
        }

        private static IGhostCaller ghostCaller;
        private static World_Sprite ghostWorldSprite;
        private static FunctionUpdater ghostUpdater;

        public static void Show(IGhostCaller ghostCaller, GhostType ghostType, BuildingObject.Dir buildingDir) {
            Hide(BuildingGhost.ghostCaller);
            BuildingGhost.ghostCaller = ghostCaller;

            PosXY_Int size = new PosXY_Int(1, 1);
            if (ghostType == GhostType.Entrance) size = BuildingObject.GetSize(EntranceBuildingObject.GetGridInfo_Static(buildingDir));
            if (ghostType == GhostType.Exit) size = BuildingObject.GetSize(ExitBuildingObject.GetGridInfo_Static(buildingDir));

            float cellSize = BUILDING_QUADRANT_SIZE;
            // The sprite is centred, so it sits half the extra cells past the lower left cell.
            Vector3 offset = new Vector3(size.x - 1, size.y - 1) * cellSize * .5f;
            ghostWorldSprite = World_Sprite.Create(Vector3.zero, new Vector3(size.x, size.y) * cellSize, Assets.i.s_White, new Color(1f, 1f, 1f, .4f), 1000);
            ghostUpdater = FunctionUpdater.Create(() => {
                Vector3 lowerLeftPosition = buildingManager.GetBuildingWorldPositionSnapToQuadrant(UtilsClass.GetMouseWorldPosition());
                ghostWorldSprite.SetPosition(lowerLeftPosition + offset);
            });
        }

        public static void Hide(IGhostCaller ghostCaller) {
            if (ghostCaller == null || ghostCaller != BuildingGhost.ghostCaller) return;
            BuildingGhost.ghostCaller = null;
            FunctionUpdater.DestroyUpdater(ghostUpdater);
            ghostWorldSprite.DestroySelf();
        }
    }
}
