using UnityEngine;

namespace BattleRoyaleTycoon {
    public partial class BRT_Overlay_ParkBuilding {

        private const int MATERIAL_UV_COUNT = 3;

        /// <summary>
        /// The material's texture holds its looks side by side along x; slot i is the i-th part.
        /// </summary>
        private static void GetMaterialUV(int materialUV, out Vector2 uv00, out Vector2 uv11) {
            uv00 = new Vector2(materialUV * 1f / MATERIAL_UV_COUNT, 0f);
            uv11 = new Vector2((materialUV + 1) * 1f / MATERIAL_UV_COUNT, 1f);
        }
    }
}
