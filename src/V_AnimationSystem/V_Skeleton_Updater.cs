/*
 * Refresh builds one quad per body part animation from that part's current frame. The corners come
 * from size, scales, pivot and corner offsets, are rotated and moved by the part's position and
 * rotation, and are mapped to the sprite region of the frame's UV type. The same Mesh is refilled
 * while the vertex count stays the same, and setBodyMesh is called only when a new Mesh is made.
 * Refresh does not advance the animations; the pose moves only when their Update runs.
 */
using System;
using System.Linq;
using CodeMonkey.Utils;
using UnityEngine;

namespace V_AnimationSystem {

    /// <summary>
    /// Holds the body part animations a skeleton shows and draws their current frames as one mesh,
    /// a quad per part.
    /// </summary>
    public class V_Skeleton_Updater {

        /// <summary>
        /// Scales each frame's size into mesh units; for example, size 0.5 with scale 1 on a sheet
        /// size of 2 gives a half width of 0.5.
        /// </summary>
        private float spriteSheetSize;
        private Action<Mesh> setBodyMesh;
        private Mesh mesh;
        private int meshVertexCount;
        /// <summary>
        /// Starts empty, so a Refresh before SetAnims yields a mesh with no vertices.
        /// </summary>
        private V_Skeleton_Anim[] anims = new V_Skeleton_Anim[0];
        private bool hasVariableSortingOrder;

        public V_Skeleton_Updater(float spriteSheetSize, Action<Mesh> setBodyMesh) {
            this.spriteSheetSize = spriteSheetSize;
            this.setBodyMesh = setBodyMesh;
        }

        public V_Skeleton_Anim[] GetAnims() {
            return anims;
        }

        /// <summary>
        /// Keeps the given array itself, so later changes to its elements show in the next Refresh.
        /// </summary>
        public void SetAnims(V_Skeleton_Anim[] anims) {
            this.anims = anims;
        }

        /// <summary>
        /// When set, parts are drawn in the order of their current frames' sorting orders instead
        /// of their order in the array.
        /// </summary>
        public void SetHasVariableSortingOrder(bool hasVariableSortingOrder) {
            this.hasVariableSortingOrder = hasVariableSortingOrder;
        }

        public void Refresh() {
            // LINQ's OrderBy is stable, so parts with equal sorting orders keep their array order;
            // higher orders come later in the triangle list.
            V_Skeleton_Anim[] drawAnims = hasVariableSortingOrder ? anims.OrderBy(anim => anim.GetSortingOrder()).ToArray() : anims;
            Vector3[] vertices = new Vector3[drawAnims.Length * 4];
            Vector2[] uv = new Vector2[drawAnims.Length * 4];
            int[] triangles = new int[drawAnims.Length * 6];
            for (int i = 0; i < drawAnims.Length; i++) {
                V_Skeleton_Frame frame = drawAnims[i].GetCurrentFrame();
                Vector3 position = drawAnims[i].GetPosition();
                float rotation = drawAnims[i].GetRotation();
                Vector3 halfSize = new Vector3(frame.size * frame.scaleX, frame.size * frame.scaleY) * spriteSheetSize * .5f;
                // Subtracting the pivot from each corner shifts the quad; for example, a pivot of
                // (0, -0.5) moves it up by 0.5.
                Vector3 pivot = new Vector3(frame.pivot.x, frame.pivot.y);
                // The corner offsets are added before rotation, so they turn with the part.
                vertices[i * 4 + 0] = position + UtilsClass.ApplyRotationToVector(new Vector3(-halfSize.x, -halfSize.y) - pivot + frame.vertexOffset00, rotation);
                vertices[i * 4 + 1] = position + UtilsClass.ApplyRotationToVector(new Vector3(-halfSize.x, halfSize.y) - pivot + frame.vertexOffset01, rotation);
                vertices[i * 4 + 2] = position + UtilsClass.ApplyRotationToVector(new Vector3(halfSize.x, halfSize.y) - pivot + frame.vertexOffset11, rotation);
                vertices[i * 4 + 3] = position + UtilsClass.ApplyRotationToVector(new Vector3(halfSize.x, -halfSize.y) - pivot + frame.vertexOffset10, rotation);
                // UV corners follow the vertex order: left-down, left-up, right-up, right-down.
                frame.uvType.GetUVCoords(out Vector2 uvLeftDown, out Vector2 uvRightUp);
                uv[i * 4 + 0] = uvLeftDown;
                uv[i * 4 + 1] = new Vector2(uvLeftDown.x, uvRightUp.y);
                uv[i * 4 + 2] = uvRightUp;
                uv[i * 4 + 3] = new Vector2(uvRightUp.x, uvLeftDown.y);
                // Two triangles per quad, 0-1-2 and 0-2-3, wound clockwise with x right and y up,
                // which Unity treats as the front face.
                triangles[i * 6 + 0] = i * 4 + 0;
                triangles[i * 6 + 1] = i * 4 + 1;
                triangles[i * 6 + 2] = i * 4 + 2;
                triangles[i * 6 + 3] = i * 4 + 0;
                triangles[i * 6 + 4] = i * 4 + 2;
                triangles[i * 6 + 5] = i * 4 + 3;
            }
            // A new Mesh is made only when the part count changes the vertex count.
            bool isNewMesh = mesh == null || meshVertexCount != vertices.Length;
            if (isNewMesh) {
                mesh = new Mesh();
                meshVertexCount = vertices.Length;
            }
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            // The callback runs only for a new Mesh; otherwise the mesh it already holds is
            // changed in place.
            if (isNewMesh) setBodyMesh(mesh);
        }
    }
}
