/*
 * Draws translucent black quads, each shifted slightly down, under every occupied cell of up to
 * three wall grids, all in one mesh. The constructor builds the GameObject, mesh and tinted
 * material once. Refresh empties the mesh and rebuilds it from the grids' current contents, so it
 * has to run again after walls change. All three grids share one lower-left origin and a 5-unit
 * cell size.
 */
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    public class WallShadowMesh {
        private VisualWallGridSystem visualOuterWallsGridSystem;
        private VisualWallGridSystem visualWallHighGridSystem;
        private VisualWallGridSystem visualWallChestGridSystem;
        private GameObject gameObject;
        private Mesh mesh;
        /// <summary>
        /// World position of the lower-left corner of cell (0,0); every quad is placed relative to
        /// it in 5-unit steps.
        /// </summary>
        private Vector3 lowerLeftPosition;
        /// <summary>
        /// uv00 and uv11 span the whole texture, so each quad shows the plain white texture tinted
        /// by the material color.
        /// </summary>
        private Vector2 uv00;
        private Vector2 uv11;
        
        public WallShadowMesh(Vector3 lowerLeftPosition, VisualWallGridSystem visualOuterWallsGridSystem, 
            VisualWallGridSystem visualWallHighGridSystem, VisualWallGridSystem visualWallChestGridSystem) {
            this.lowerLeftPosition = lowerLeftPosition;
            this.visualOuterWallsGridSystem = visualOuterWallsGridSystem;
            this.visualWallHighGridSystem = visualWallHighGridSystem;
            this.visualWallChestGridSystem = visualWallChestGridSystem;
            
            gameObject = new GameObject ("WallShadowMesh", typeof(MeshFilter), typeof(MeshRenderer));
            uv00 = new Vector2(0f, 0f);
            uv11 = new Vector2(1f, 1f);
            mesh = UtilsClass.CreateEmptyMesh ();
            gameObject.GetComponent<MeshFilter> ().mesh = mesh;
            // The white material is copied, so setting the color here changes only this mesh;
            // alpha 0.35 makes the black quads translucent.
            Material material = new Material(Assets.i.m_White);
            material.color = new Color(0, 0, 0, 0.35f);
            gameObject.GetComponent<MeshRenderer> ().material = material;
        }
        
        public void Refresh() {
            // Clearing first drops the previous call's quads, so the mesh shows only the walls
            // present now.
            mesh.Clear ();
            
            // Add OuterWalls
            if (visualOuterWallsGridSystem != null) {
                // A null grid is skipped, so any of the three grids may be omitted.
                for (int x = 0; x < visualOuterWallsGridSystem.GetWidth (); x++) {
                    for (int y = 0; y < visualOuterWallsGridSystem.GetHeight (); y++) {
                        if (visualOuterWallsGridSystem.HasWallAt(x, y)) {
                            // Cell center, e.g. cell (2,3) with origin (0,0): (10,15)+(2.5,2.5) =
                            // (12.5,17.5), then y becomes 16.9 after the shift below.
                            Vector3 quadPosition = lowerLeftPosition + new Vector3(x, y) * 5f + new Vector3(1, 1) * 5f * 0.5f;
                            quadPosition.y += -0.6f;
                            // The quad is one unit wider than the 5-unit cell, so it overhangs the
                            // cell by 0.5 on each side.
                            Vector3 quadSize = new Vector3(6, 5);
                            UtilsClass.AddToMesh (mesh, quadPosition, 0f, quadSize, uv00, uv11);
                        }
                    }
                }
            }
            
            // Add WallHigh
            if (visualWallHighGridSystem != null) {
                for (int x = 0; x < visualWallHighGridSystem.GetWidth (); x++) {
                    for (int y = 0; y < visualWallHighGridSystem.GetHeight (); y++) {
                        // Placement matches the outer walls, so a cell occupied in two grids gets
                        // two stacked quads.
                        if (visualWallHighGridSystem.HasWallAt(x, y)) {
                            Vector3 quadPosition = lowerLeftPosition + new Vector3(x, y) * 5f + new Vector3(1, 1) * 5f * 0.5f;
                            quadPosition.y += -0.6f;
                            Vector3 quadSize = new Vector3(6, 5);
                            UtilsClass.AddToMesh (mesh, quadPosition, 0f, quadSize, uv00, uv11);
                        }
                    }
                }
            }
            
            // Add WallChest
            if (visualWallChestGridSystem != null) {
                for (int x = 0; x < visualWallChestGridSystem.GetWidth (); x++) {
                    for (int y = 0; y < visualWallChestGridSystem.GetHeight (); y++) {
                        if (visualWallChestGridSystem.HasWallAt(x, y)) {
                            Vector3 quadPosition = lowerLeftPosition + new Vector3(x, y) * 5f + new Vector3(1, 1) * 5f * 0.5f;
                            quadPosition.y += -0.6f;
                            Vector3 quadSize = new Vector3(6, 5);
                            UtilsClass.AddToMesh (mesh, quadPosition, 0f, quadSize, uv00, uv11);
                        }
                    }
                }
            }
        }
    }
}
