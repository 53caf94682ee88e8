using System.Collections.Generic;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// The region of the unit sprite sheet that a body part shows. Each name takes the next cell of
    /// an 8 by 8 grid over the sheet, in the order the names are first used.
    /// </summary>
    public class UVType {

        private const int GRID_SIZE = 8;

        private static Dictionary<string, UVType> uvTypeDic = new Dictionary<string, UVType>();

        public static readonly UVType dHeadDown = Get("dHeadDown");
        public static readonly UVType dBodyDown = Get("dBodyDown");
        public static readonly UVType dWeapon = Get("dWeapon");
        public static readonly UVType dSecondary = Get("dSecondary");
        public static readonly UVType dHand = Get("dHand");
        public static readonly UVType dFoot = Get("dFoot");

        private string name;
        private Vector2 uvLeftDown;
        private Vector2 uvRightUp;

        private UVType(string name, int index) {
            this.name = name;
            float cellSize = 1f / GRID_SIZE;
            uvLeftDown = new Vector2((index % GRID_SIZE) * cellSize, (GRID_SIZE - 1 - (index / GRID_SIZE) % GRID_SIZE) * cellSize);
            uvRightUp = uvLeftDown + new Vector2(cellSize, cellSize);
        }

        public static UVType Get(string name) {
            if (!uvTypeDic.TryGetValue(name, out UVType uvType)) {
                uvType = new UVType(name, uvTypeDic.Count);
                uvTypeDic[name] = uvType;
            }
            return uvType;
        }

        public void GetUVCoords(out Vector2 uvLeftDown, out Vector2 uvRightUp) {
            uvLeftDown = this.uvLeftDown;
            uvRightUp = this.uvRightUp;
        }

        public override string ToString() {
            return name;
        }
    }
}
