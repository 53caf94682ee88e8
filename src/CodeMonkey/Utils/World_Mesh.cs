/*
 * Builds one GameObject holding a quad mesh and a MeshRenderer, then lets callers move it, change
 * its UV rectangle or sorting order, or destroy it. The constructor sets the transform first, then
 * builds the mesh and assigns the material, and only then maps the UVs and derives the sorting
 * order, because both later steps read state that the earlier ones set.
 */
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A single textured quad in the world. UV coordinates are given in pixels of the material's
    /// main texture.
    /// </summary>
    public class World_Mesh {

        /// <summary>
        /// A rectangle in texture pixels, measured from the lower left of the texture as UV space
        /// is; SetUVCoords divides it by the texture size.
        /// </summary>
        public class UVCoords {
            public int x, y, width, height;

            public UVCoords(int x, int y, int width, int height) {
                this.x = x;
                this.y = y;
                this.width = width;
                this.height = height;
            }
        }

        public GameObject gameObject;
        public Transform transform;
        private Material material;
        private Mesh mesh;
        private MeshRenderer meshRenderer;

        /// <summary>
        /// A mesh spanning the two corners. A null uvCoords maps the whole texture.
        /// </summary>
        public static World_Mesh Create(Vector3 lowerLeftCorner, Vector3 upperRightCorner, Material material, UVCoords uvCoords, int sortingOrderOffset = 0) {
            // Width and height are signed differences of the corners, and the quad is centred
            // between them: corners (0, 0) and (4, 2) give a 4 by 2 quad at (2, 1).
            float width = upperRightCorner.x - lowerLeftCorner.x;
            float height = upperRightCorner.y - lowerLeftCorner.y;
            Vector3 localPosition = lowerLeftCorner + new Vector3(width, height) * .5f;
            return new World_Mesh(null, localPosition, Vector3.one, 0f, width, height, material, uvCoords, sortingOrderOffset);
        }

        public World_Mesh(Transform parent, Vector3 localPosition, Vector3 localScale, float rotation, float meshWidth, float meshHeight, Material material, UVCoords uvCoords, int sortingOrderOffset) {
            this.material = material;
            gameObject = new GameObject("World_Mesh", typeof(MeshFilter), typeof(MeshRenderer));
            transform = gameObject.transform;
            // With worldPositionStays false the given values stay local; Create passes a null
            // parent, so its position is a world position.
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            transform.localScale = localScale;
            transform.localEulerAngles = new Vector3(0, 0, rotation);

            // Whatever UVs the mesh is built with, SetUVCoords below replaces them.
            mesh = UtilsClass.CreateMesh(Vector3.zero, 0f, new Vector3(meshWidth, meshHeight), Vector2.zero, Vector2.one);
            gameObject.GetComponent<MeshFilter>().mesh = mesh;
            meshRenderer = gameObject.GetComponent<MeshRenderer>();
            meshRenderer.material = material;

            SetUVCoords(uvCoords);
            // Runs after localPosition is set, since the order is derived from the world position.
            SetSortingOrder(UtilsClass.GetSortingOrder(transform.position, sortingOrderOffset));
        }

        public void SetUVCoords(UVCoords uvCoords) {
            Vector2 uv00 = Vector2.zero;
            Vector2 uv11 = Vector2.one;
            // The constructor assigns material before calling this because the main texture is
            // read here; with no material or texture the whole texture is used.
            var texture = material != null ? material.mainTexture : null;
            if (uvCoords != null && texture != null) {
                // Example: on a 256 by 128 texture, pixels (64, 0, 32, 32) give uv00 (0.25, 0) and
                // uv11 (0.375, 0.25).
                uv00 = new Vector2((float)uvCoords.x / texture.width, (float)uvCoords.y / texture.height);
                uv11 = new Vector2((float)(uvCoords.x + uvCoords.width) / texture.width, (float)(uvCoords.y + uvCoords.height) / texture.height);
            }
            // The UVs are listed upper-left, upper-right, lower-left, lower-right of the chosen
            // rectangle, so they must follow the same corner order as the mesh's vertices.
            mesh.uv = new Vector2[] {
                new Vector2(uv00.x, uv11.y),
                new Vector2(uv11.x, uv11.y),
                new Vector2(uv00.x, uv00.y),
                new Vector2(uv11.x, uv00.y),
            };
        }

        public void SetSortingOrder(int sortingOrder) {
            meshRenderer.sortingOrder = sortingOrder;
        }

        public void AddPosition(Vector3 addPosition) {
            transform.localPosition += addPosition;
        }

        public void DestroySelf() {
            Object.Destroy(gameObject);
        }
    }
}
