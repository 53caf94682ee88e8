/*
 * Builds a flat grid overlay with one quad per cell of the decorations quadrant system and colours
 * each quad by that cell's normalized decoration value, picking a spot on a gradient material
 * through the quad's UVs. The constructor builds all geometry once and splits it across child
 * meshes of at most 15000 quads each. It keeps each mesh's UV array in meshUVsArray, so later
 * refreshes rewrite only UVs. RefreshOverlay recolours every cell and pushes the arrays to the
 * meshes; it runs on Show and on the environment's quadrant-refresh event while the overlay is
 * visible.
 */
using System;
using UnityEngine;

namespace BattleRoyaleTycoon {
    public partial class BRT_Overlay_Environment {

        /// <summary>
        /// Set by the constructor; the static Show/Hide/Toggle methods call through it, so they act
        /// on the most recently constructed overlay and fail with a null reference if none exists
        /// yet.
        /// </summary>
        private static BRT_Overlay_Environment instance;

        private BRT_ParkEnvironment parkEnvironment;
        private Park.DecorationsQuadrantSystem decorationsQuadrantSystem;
        private GameObject parentGameObject;
        private GameObject[] gameObjectArray;
        /// <summary>
        /// One UV array per mesh, kept so cells can be recoloured in place and reassigned; index i
        /// matches meshArray[i].
        /// </summary>
        private Vector2[][] meshUVsArray;
        private Mesh[] meshArray;

        public BRT_Overlay_Environment(BRT_ParkEnvironment parkEnvironment, Park.DecorationsQuadrantSystem decorationsQuadrantSystem) {
            instance = this;
            this.parkEnvironment = parkEnvironment;
            this.decorationsQuadrantSystem = decorationsQuadrantSystem;

            parkEnvironment.OnQuadrantSystemRefreshed += ParkEnvironment_OnQuadrantSystemRefreshed;

            parentGameObject = new GameObject("BRT_Overlay_Environment");

            // Whole-grid buffers with 4 vertices and 6 triangle indices per cell, sliced into
            // per-mesh chunks below.
            Vector3[] vertices = new Vector3[4 * decorationsQuadrantSystem.GetWidth() * decorationsQuadrantSystem.GetHeight()];
            Vector2[] uv = new Vector2[4 * decorationsQuadrantSystem.GetWidth() * decorationsQuadrantSystem.GetHeight()];
            int[] triangles = new int[6 * decorationsQuadrantSystem.GetWidth() * decorationsQuadrantSystem.GetHeight()];

            Vector2 uv00, uv11;
            // Every quad starts at the middle of the gradient; RefreshOverlay overwrites these
            // with real values before the overlay is first shown.
            GetUVColor(.5f, out uv00, out uv11);
            for (int x = 0; x < decorationsQuadrantSystem.GetWidth(); x++) {
                for (int y = 0; y < decorationsQuadrantSystem.GetHeight(); y++) {
                    // Row-major cell index; GetIndex uses the same formula, so UpdateIndexUV finds
                    // the same quad later.
                    int index = x + y * decorationsQuadrantSystem.GetWidth();
                    int vIndex = index * 4;
                    int vIndex0 = vIndex;
                    int vIndex1 = vIndex + 1;
                    int vIndex2 = vIndex + 2;
                    int vIndex3 = vIndex + 3;

                    Vector3 centerPosition = decorationsQuadrantSystem.GetSingle(x, y).GetCenterPosition();
                    float cellSize = decorationsQuadrantSystem.GetQuadrantSize();
                    // Corners go top-left, bottom-left, bottom-right, top-right in the X-Y plane,
                    // each half a cell from the centre.
                    vertices[vIndex0] = centerPosition + new Vector3(-1, +1) * cellSize * .5f;
                    vertices[vIndex1] = centerPosition + new Vector3(-1, -1) * cellSize * .5f;
                    vertices[vIndex2] = centerPosition + new Vector3(+1, -1) * cellSize * .5f;
                    vertices[vIndex3] = centerPosition + new Vector3(+1, +1) * cellSize * .5f;

                    // UV corners follow the vertex order, so the quad samples the rectangle
                    // between uv00 and uv11.
                    uv[vIndex0] = new Vector2(uv00.x, uv11.y);
                    uv[vIndex1] = new Vector2(uv00.x, uv00.y);
                    uv[vIndex2] = new Vector2(uv11.x, uv00.y);
                    uv[vIndex3] = new Vector2(uv11.x, uv11.y);

                    int tIndex = index * 6;
                    // Triangles (0,3,1) and (1,3,2) cover the quad; their winding decides which
                    // side faces the camera.
                    triangles[tIndex + 0] = vIndex0;
                    triangles[tIndex + 1] = vIndex3;
                    triangles[tIndex + 2] = vIndex1;
                    triangles[tIndex + 3] = vIndex1;
                    triangles[tIndex + 4] = vIndex3;
                    triangles[tIndex + 5] = vIndex2;
                }
            }

            // Keeps each mesh at 60000 vertices, below the 65535 limit of 16-bit mesh indices;
            // GetMeshIndex and ConvertIndexIntoLocalIndex repeat this value and must match it.
            int cubesPerMesh = 15000; // max verts: 65535
            int verticesPerMesh = cubesPerMesh * 4;
            // Example: a 200 x 100 grid has 80000 vertices, so ceil(80000 / 60000) = 2 meshes.
            int meshCount = Mathf.CeilToInt((float)vertices.Length / verticesPerMesh);

            meshUVsArray = new Vector2[meshCount][];
            meshArray = new Mesh[meshCount];

            for (int i = 0; i < meshCount; i++) {
                GameObject meshGameObject = new GameObject("BRT_Overlay_Environment", typeof(MeshFilter), typeof(MeshRenderer));
                meshGameObject.transform.parent = parentGameObject.transform;
                Mesh mesh = new Mesh();

                // Chunks are full size even for the last mesh; slots past the copied data stay
                // zero.
                Vector3[] newVertices = new Vector3[verticesPerMesh];
                Vector2[] newUV = new Vector2[verticesPerMesh];
                int[] newTriangles = new int[cubesPerMesh * 6];
                
                // Copies at most one chunk; in the example the second mesh receives the remaining
                // 20000 vertices.
                Array.Copy(vertices, verticesPerMesh * i, newVertices, 0, Mathf.Min(vertices.Length - verticesPerMesh * i, verticesPerMesh));
                Array.Copy(uv, verticesPerMesh * i, newUV, 0, Mathf.Min(uv.Length - verticesPerMesh * i, verticesPerMesh));
                Array.Copy(triangles, cubesPerMesh * 6 * i, newTriangles, 0, Mathf.Min(triangles.Length - cubesPerMesh * 6 * i, cubesPerMesh * 6));
                // Update newTriangles to point to local vertices index
                for (int n = 0; n < newTriangles.Length; n++) {
                    // Shifts global vertex indices into this mesh's range. Padding slots in the
                    // last chunk go negative (0 - 60000 in the example) and are clamped to 0,
                    // making them zero-area triangles at vertex 0.
                    newTriangles[n] -= verticesPerMesh * i;
                    if (newTriangles[n] < 0) {
                        newTriangles[n] = 0;
                    }
                }

                meshGameObject.GetComponent<MeshFilter>().mesh = mesh;
                meshGameObject.GetComponent<MeshRenderer>().sortingOrder = -2;
                meshGameObject.GetComponent<MeshRenderer>().material = Assets.i.m_RedYellowGreen_Gradient;

                // Vertices are assigned before triangles so every triangle index refers to an
                // existing vertex.
                mesh.vertices = newVertices;
                mesh.triangles = newTriangles;
                mesh.uv = newUV;

                // The same array the mesh got, kept so UpdateIndexUV can edit it and reassign it.
                meshUVsArray[i] = newUV;
                meshArray[i] = mesh;
            }

            // Fills in real colours, then starts hidden.
            RefreshOverlay();
            Hide();
        }

        private void ParkEnvironment_OnQuadrantSystemRefreshed(object sender, EventArgs e) {
            // Skips work while hidden; Show refreshes on its own, so changes made meanwhile still
            // appear.
            if (parentGameObject.activeSelf) {
                RefreshOverlay();
            }
        }

        private void RefreshOverlay() {
            for (int x = 0; x < decorationsQuadrantSystem.GetWidth(); x++) {
                for (int y = 0; y < decorationsQuadrantSystem.GetHeight(); y++) {
                    // updateMesh is false so each mesh is uploaded once by UpdateAllMeshes rather
                    // than once per cell.
                    UpdateIndexUV(x, y, decorationsQuadrantSystem.GetDecorationValueNormalized(x, y), false);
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
            int index = x + y * decorationsQuadrantSystem.GetWidth();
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

        private void UpdateIndexUV(int x, int y, float colorValueNormalized, bool updateMesh) {
            int index = GetIndex(x, y);
            // Example: index 16000 is in mesh 1 at local quad 1000, so its UVs are slots 4000 to
            // 4003.
            int localIndex = ConvertIndexIntoLocalIndex(index);
            int meshIndex = GetMeshIndex(index);

            Vector2 uv00, uv11;
            GetUVColor(colorValueNormalized, out uv00, out uv11);

            int uvIndex0 = localIndex * 4 + 0;
            int uvIndex1 = localIndex * 4 + 1;
            int uvIndex2 = localIndex * 4 + 2;
            int uvIndex3 = localIndex * 4 + 3;
            meshUVsArray[meshIndex][uvIndex0] = new Vector2(uv00.x, uv11.y);
            meshUVsArray[meshIndex][uvIndex1] = new Vector2(uv00.x, uv00.y);
            meshUVsArray[meshIndex][uvIndex2] = new Vector2(uv11.x, uv00.y);
            meshUVsArray[meshIndex][uvIndex3] = new Vector2(uv11.x, uv11.y);

            // Without this flag the edited array reaches the mesh only when a caller reassigns it.
            if (updateMesh) {
                meshArray[meshIndex].uv = meshUVsArray[meshIndex];
            }
        }

        private void Show() {
            parentGameObject.SetActive(true);
            RefreshOverlay();
        }

        private void Hide() {
            parentGameObject.SetActive(false);
        }

        private void Toggle() {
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
