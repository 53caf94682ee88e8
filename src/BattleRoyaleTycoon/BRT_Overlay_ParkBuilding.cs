/*
 * Builds a flat grid overlay with one quad per cell of the building quadrant system and marks each
 * quad as free or occupied by choosing a region of its material through the quad's UVs. The
 * constructor builds the geometry once and splits it into child meshes of up to 15000 quads,
 * keeping each mesh's UV array for later rewrites. RefreshOverlay tests every cell and rewrites
 * the UVs. In this class it runs at construction and on Show, with no event subscription, so a
 * visible overlay keeps the building state from its last Show.
 */
using System;
using UnityEngine;

namespace BattleRoyaleTycoon {
    public partial class BRT_Overlay_ParkBuilding {

        /// <summary>
        /// Points at the latest constructed overlay; the static wrappers below depend on it being
        /// set.
        /// </summary>
        private static BRT_Overlay_ParkBuilding instance;

        private Park.BuildingQuadrantSystem buildingQuadrantSystem;
        private GameObject parentGameObject;
        private GameObject[] gameObjectArray;
        /// <summary>
        /// Per-mesh UV arrays, edited by UpdateIndexUV and reassigned to the matching mesh in
        /// meshArray.
        /// </summary>
        private Vector2[][] meshUVsArray;
        private Mesh[] meshArray;

        public BRT_Overlay_ParkBuilding(Park.BuildingQuadrantSystem buildingQuadrantSystem) {
            instance = this;
            this.buildingQuadrantSystem = buildingQuadrantSystem;

            parentGameObject = new GameObject("BRT_Overlay_ParkBuilding");

            // Each cell needs 4 vertices and 6 triangle indices in these whole-grid buffers.
            Vector3[] vertices = new Vector3[4 * buildingQuadrantSystem.GetWidth() * buildingQuadrantSystem.GetHeight()];
            Vector2[] uv = new Vector2[4 * buildingQuadrantSystem.GetWidth() * buildingQuadrantSystem.GetHeight()];
            int[] triangles = new int[6 * buildingQuadrantSystem.GetWidth() * buildingQuadrantSystem.GetHeight()];

            Vector2 uv00, uv11;
            // Every quad starts with the empty-cell UVs until RefreshOverlay runs.
            int materialUV = 0;
            GetMaterialUV(materialUV, out uv00, out uv11);
            for (int x = 0; x < buildingQuadrantSystem.GetWidth(); x++) {
                for (int y = 0; y < buildingQuadrantSystem.GetHeight(); y++) {
                    // Must match GetIndex, which maps cells back to quads the same row-major way.
                    int index = x + y * buildingQuadrantSystem.GetWidth();
                    int vIndex = index * 4;
                    int vIndex0 = vIndex;
                    int vIndex1 = vIndex + 1;
                    int vIndex2 = vIndex + 2;
                    int vIndex3 = vIndex + 3;

                    Vector3 centerPosition = buildingQuadrantSystem.GetSingle(x, y).GetCenterPosition();
                    float cellSize = buildingQuadrantSystem.GetQuadrantSize();
                    // Quad corners sit half a cell from the centre, in the order later used by the
                    // UVs and triangles.
                    vertices[vIndex0] = centerPosition + new Vector3(-1, +1) * cellSize * .5f;
                    vertices[vIndex1] = centerPosition + new Vector3(-1, -1) * cellSize * .5f;
                    vertices[vIndex2] = centerPosition + new Vector3(+1, -1) * cellSize * .5f;
                    vertices[vIndex3] = centerPosition + new Vector3(+1, +1) * cellSize * .5f;

                    uv[vIndex0] = new Vector2(uv00.x, uv11.y);
                    uv[vIndex1] = new Vector2(uv00.x, uv00.y);
                    uv[vIndex2] = new Vector2(uv11.x, uv00.y);
                    uv[vIndex3] = new Vector2(uv11.x, uv11.y);

                    int tIndex = index * 6;
                    // The two triangles share the diagonal from corner 1 to corner 3.
                    triangles[tIndex + 0] = vIndex0;
                    triangles[tIndex + 1] = vIndex3;
                    triangles[tIndex + 2] = vIndex1;
                    triangles[tIndex + 3] = vIndex1;
                    triangles[tIndex + 4] = vIndex3;
                    triangles[tIndex + 5] = vIndex2;
                }
            }

            // 15000 quads make 60000 vertices per mesh, within 16-bit index range; the same
            // constant appears in GetMeshIndex and ConvertIndexIntoLocalIndex.
            int cubesPerMesh = 15000; // max verts: 65535
            int verticesPerMesh = cubesPerMesh * 4;
            // Example: a 300 x 150 grid is 45000 cells and 180000 vertices, exactly 3 meshes with
            // no padding.
            int meshCount = Mathf.CeilToInt((float)vertices.Length / verticesPerMesh);

            meshUVsArray = new Vector2[meshCount][];
            meshArray = new Mesh[meshCount];

            for (int i = 0; i < meshCount; i++) {
                GameObject meshGameObject = new GameObject("BRT_Overlay_ParkBuilding", typeof(MeshFilter), typeof(MeshRenderer));
                meshGameObject.transform.parent = parentGameObject.transform;
                Mesh mesh = new Mesh();

                Vector3[] newVertices = new Vector3[verticesPerMesh];
                Vector2[] newUV = new Vector2[verticesPerMesh];
                int[] newTriangles = new int[cubesPerMesh * 6];
                
                // The Min keeps the last copy from reading past the end of the source arrays.
                Array.Copy(vertices, verticesPerMesh * i, newVertices, 0, Mathf.Min(vertices.Length - verticesPerMesh * i, verticesPerMesh));
                Array.Copy(uv, verticesPerMesh * i, newUV, 0, Mathf.Min(uv.Length - verticesPerMesh * i, verticesPerMesh));
                Array.Copy(triangles, cubesPerMesh * 6 * i, newTriangles, 0, Mathf.Min(triangles.Length - cubesPerMesh * 6 * i, cubesPerMesh * 6));
                // Update newTriangles to point to local vertices index
                for (int n = 0; n < newTriangles.Length; n++) {
                    // For mesh 2 in that example, index 120000 becomes 0 and 179999 becomes 59999;
                    // zero padding in a partial last chunk would go negative and be clamped to 0.
                    newTriangles[n] -= verticesPerMesh * i;
                    if (newTriangles[n] < 0) {
                        newTriangles[n] = 0;
                    }
                }

                meshGameObject.GetComponent<MeshFilter>().mesh = mesh;
                meshGameObject.GetComponent<MeshRenderer>().sortingOrder = -2;
                meshGameObject.GetComponent<MeshRenderer>().material = Assets.i.m_SquareDiagonalDashes_RedBlue;

                // Triangles are set after vertices so their indices are in range when assigned.
                mesh.vertices = newVertices;
                mesh.triangles = newTriangles;
                mesh.uv = newUV;

                // Keeping this reference lets later UV edits reuse the array instead of reading it
                // back from the mesh.
                meshUVsArray[i] = newUV;
                meshArray[i] = mesh;
            }

            // Shows the true occupancy once, then leaves the overlay hidden.
            RefreshOverlay();
            Hide();
        }

        private void RefreshOverlay() {
            for (int x = 0; x < buildingQuadrantSystem.GetWidth(); x++) {
                for (int y = 0; y < buildingQuadrantSystem.GetHeight(); y++) {
                    // 0 marks an empty cell; 2 marks a cell taken by a structure.
                    int materialUV = 0;
                    // A 1 x 1 validity check at this cell: a cell that passes stays 0, any other
                    // gets 2.
                    if (buildingQuadrantSystem.IsValidWithSize(new MyUtils.PosXY_Int(x, y), new MyUtils.PosXY_Int(1, 1))) {
                        // Empty space
                    } else {
                        // Structure
                        materialUV = 2;
                    }

                    // Mesh upload is deferred so each mesh is assigned once in UpdateAllMeshes.
                    UpdateIndexUV(x, y, materialUV, false);
                }
            }
            UpdateAllMeshes();
        }

        private void UpdateAllMeshes() {
            for (int i = 0; i < meshArray.Length; i++) {
                meshArray[i].uv = meshUVsArray[i];
            }
        }

        private int GetIndex(int x, int y) {
            int index = x + y * buildingQuadrantSystem.GetWidth();
            return index;
        }

        private int GetMeshIndex(int index) {
            int cubesPerMesh = 15000; // max verts: 65535
            return index / cubesPerMesh;
        }
        
        private int ConvertIndexIntoLocalIndex(int index) {
            int cubesPerMesh = 15000; // max verts: 65535
            return index % cubesPerMesh;
        }

        private void UpdateIndexUV(int x, int y, int materialUV, bool updateMesh) {
            int index = GetIndex(x, y);
            // Example: index 31000 gives mesh 2 and local quad 1000, so UV slots 4000 to 4003 of
            // that mesh.
            int localIndex = ConvertIndexIntoLocalIndex(index);
            int meshIndex = GetMeshIndex(index);

            Vector2 uv00, uv11;
            GetMaterialUV(materialUV, out uv00, out uv11);

            int uvIndex0 = localIndex * 4 + 0;
            int uvIndex1 = localIndex * 4 + 1;
            int uvIndex2 = localIndex * 4 + 2;
            int uvIndex3 = localIndex * 4 + 3;
            meshUVsArray[meshIndex][uvIndex0] = new Vector2(uv00.x, uv11.y);
            meshUVsArray[meshIndex][uvIndex1] = new Vector2(uv00.x, uv00.y);
            meshUVsArray[meshIndex][uvIndex2] = new Vector2(uv11.x, uv00.y);
            meshUVsArray[meshIndex][uvIndex3] = new Vector2(uv11.x, uv11.y);

            // Pass true for a single-cell change so it shows without a full refresh.
            if (updateMesh) {
                meshArray[meshIndex].uv = meshUVsArray[meshIndex];
            }
        }

        /// <summary>
        /// Refreshing here keeps the overlay current, since no event in this class refreshes it
        /// while hidden.
        /// </summary>
        private void Show() {
            parentGameObject.SetActive(true);
            RefreshOverlay();
        }

        private void Hide() {
            parentGameObject.SetActive(false);
        }

        private void Toggle() {
            // Uses the parent's own active flag as the visible state.
            if (parentGameObject.activeSelf) {
                Hide();
            }  else {
                Show();
            }
        }

        public static void Show_Static() {
            instance.Show();
        }

        public static void Hide_Static() {
            instance.Hide();
        }

        public static void Toggle_Static() {
            instance.Toggle();
        }
    }
}
