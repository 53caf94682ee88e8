/*
 * Stateless helpers for sorting order, colours, 2D angles and rotation, random directions, mouse
 * and world text, and quad meshes. A mesh starts with empty arrays, and each AddToMesh call
 * appends one rotated quad.
 */
using System;
using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// Small math, colour, mesh and text helpers shared by the framework.
    /// </summary>
    public static class UtilsClass {

        private const int sortingOrderDefault = 5000;

        /// <summary>
        /// Lower positions draw in front: (int)(baseSortingOrder - y) + offset.
        /// </summary>
        public static int GetSortingOrder(Vector3 position, int offset, int baseSortingOrder = sortingOrderDefault) {
            // The cast truncates toward zero. Example: y = 2.7 with the default base and offset 0
            // gives (int)4997.3 = 4997.
            return (int)(baseSortingOrder - position.y) + offset;
        }

        /// <summary>
        /// Hex "RRGGBB" or "RRGGBBAA".
        /// </summary>
        public static Color GetColorFromString(string color) {
            // Each channel is two hex digits divided by 255, and a string shorter than six
            // characters makes Substring throw. Example: "FF8000" gives 1, about 0.502 and 0, with
            // alpha 1.
            float red = Convert.ToInt32(color.Substring(0, 2), 16) / 255f;
            float green = Convert.ToInt32(color.Substring(2, 2), 16) / 255f;
            float blue = Convert.ToInt32(color.Substring(4, 2), 16) / 255f;
            float alpha = color.Length >= 8 ? Convert.ToInt32(color.Substring(6, 2), 16) / 255f : 1f;
            return new Color(red, green, blue, alpha);
        }

        /// <summary>
        /// 0 is red, 1 is green.
        /// </summary>
        public static Color GetRedGreenColor(float value) {
            value = Mathf.Clamp01(value);
            // Example: 0.25 gives (0.75, 0.25, 0).
            return new Color(1f - value, value, 0f);
        }

        /// <summary>
        /// Rotates around the z axis by angle degrees, counter-clockwise.
        /// </summary>
        public static Vector3 ApplyRotationToVector(this Vector3 vec, float angle) {
            double rad = angle * Math.PI / 180.0;
            float cos = (float)Math.Cos(rad);
            float sin = (float)Math.Sin(rad);
            // Example: (1, 0, 0) rotated by 90 gives about (0, 1, 0); z is kept.
            return new Vector3(vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos, vec.z);
        }

        /// <summary>
        /// Angle of the direction in degrees, 0 to 360, with 0 along +x.
        /// </summary>
        public static float GetAngleFromVectorFloat(Vector3 dir) {
            float n = (float)(Math.Atan2(dir.y, dir.x) * 180.0 / Math.PI);
            // Atan2 returns -180 to 180, so negative results are wrapped. Example: (0, -1) gives
            // -90, then 270; a zero vector gives 0.
            if (n < 0) n += 360;
            return n;
        }

        public static Vector3 GetRandomDir() {
            // Samples a square and then normalises, so diagonals are more likely than axes. If
            // both values are zero, the result is the zero vector.
            return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
        }

        /// <summary>
        /// A random offset at most maxDistance long.
        /// </summary>
        public static Vector3 GetRandomDir(float maxDistance) {
            return GetRandomDir() * UnityEngine.Random.Range(0f, maxDistance);
        }

        public static Vector3 GetMouseWorldPosition() {
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // z is flattened to 0 so the result lies on the 2D plane.
            worldPosition.z = 0f;
            return worldPosition;
        }

        public static TextMesh CreateWorldText(string text, Transform parent, Vector3 localPosition, int fontSize, Color color, TextAnchor textAnchor, TextAlignment textAlignment, int sortingOrder) {
            GameObject gameObject = new GameObject("World_Text", typeof(TextMesh));
            // Adds a MeshRenderer only if none came along with the TextMesh.
            if (gameObject.GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
            Transform transform = gameObject.transform;
            transform.SetParent(parent, false);
            transform.localPosition = localPosition;
            TextMesh textMesh = gameObject.GetComponent<TextMesh>();
            textMesh.anchor = textAnchor;
            textMesh.alignment = textAlignment;
            textMesh.text = text;
            textMesh.fontSize = fontSize;
            textMesh.color = color;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
            return textMesh;
        }

        public static Mesh CreateEmptyMesh() {
            Mesh mesh = new Mesh();
            // Zero-length arrays, so AddToMesh can read and extend them from the start.
            mesh.vertices = new Vector3[0];
            mesh.uv = new Vector2[0];
            mesh.triangles = new int[0];
            return mesh;
        }

        public static Mesh CreateMesh(Vector3 position, float rotation, Vector3 baseSize, Vector2 uv00, Vector2 uv11) {
            Mesh mesh = CreateEmptyMesh();
            AddToMesh(mesh, position, rotation, baseSize, uv00, uv11);
            return mesh;
        }

        /// <summary>
        /// Appends one quad centred on position, rotated by rotation degrees. Vertex order: upper
        /// left, upper right, lower left, lower right.
        /// </summary>
        public static void AddToMesh(Mesh mesh, Vector3 position, float rotation, Vector3 baseSize, Vector2 uv00, Vector2 uv11) {
            Vector3[] oldVertices = mesh.vertices;
            Vector2[] oldUV = mesh.uv;
            int[] oldTriangles = mesh.triangles;
            int v = oldVertices.Length;
            int t = oldTriangles.Length;

            Vector3[] vertices = new Vector3[v + 4];
            Vector2[] uv = new Vector2[v + 4];
            int[] triangles = new int[t + 6];
            Array.Copy(oldVertices, vertices, v);
            // Copies only as many UVs as there are of both old UVs and old vertices, so a shorter
            // uv array does not throw.
            Array.Copy(oldUV, uv, Math.Min(oldUV.Length, v));
            Array.Copy(oldTriangles, triangles, t);

            Vector3 half = baseSize * .5f;
            vertices[v + 0] = position + ApplyRotationToVector(new Vector3(-half.x, half.y), rotation);
            vertices[v + 1] = position + ApplyRotationToVector(new Vector3(half.x, half.y), rotation);
            vertices[v + 2] = position + ApplyRotationToVector(new Vector3(-half.x, -half.y), rotation);
            vertices[v + 3] = position + ApplyRotationToVector(new Vector3(half.x, -half.y), rotation);

            // uv00 maps to the lower-left corner and uv11 to the upper-right.
            uv[v + 0] = new Vector2(uv00.x, uv11.y);
            uv[v + 1] = new Vector2(uv11.x, uv11.y);
            uv[v + 2] = new Vector2(uv00.x, uv00.y);
            uv[v + 3] = new Vector2(uv11.x, uv00.y);

            // The triangles are (upper left, upper right, lower left) and (lower left, upper
            // right, lower right), wound clockwise when seen from -z. Example: on a mesh that
            // already holds one quad, v = 4 and t = 6, so these indices are 4 to 7 in slots 6 to
            // 11.
            triangles[t + 0] = v + 0;
            triangles[t + 1] = v + 1;
            triangles[t + 2] = v + 2;
            triangles[t + 3] = v + 2;
            triangles[t + 4] = v + 1;
            triangles[t + 5] = v + 3;

            // Vertices are set before triangles because Unity rejects triangle indices past the
            // current vertex count.
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
        }
    }
}
