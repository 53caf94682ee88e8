using UnityEngine;

namespace BattleRoyaleTycoon {
    public partial class BRT_Overlay_Environment {

        /// <summary>
        /// The gradient runs from red at 0 to green at 1 along x; a cell samples one column.
        /// </summary>
        private static void GetUVColor(float valueNormalized, out Vector2 uv00, out Vector2 uv11) {
            uv00 = new Vector2(valueNormalized, 0f);
            uv11 = new Vector2(valueNormalized, 1f);
        }
    }
}
