using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named meshes made of many quads (blood, casings, tracers, bodies), each on its own object made
/// on first use in a scene. A quad keeps its index until it is removed; a removed index goes to
/// the next quad added.
/// </summary>
public class Generic_Mesh_Script : MonoBehaviour {

    private static readonly Dictionary<string, Generic_Mesh_Script> meshDic = new Dictionary<string, Generic_Mesh_Script>();

    private Mesh mesh;
    private Vector3[] vertices = new Vector3[0];
    private Vector2[] uv = new Vector2[0];
    private int[] triangles = new int[0];
    private int quadCount;
    private readonly Stack<int> freeIndexStack = new Stack<int>();
    private bool isChanged;

    private static Generic_Mesh_Script Get(string meshName) {
        if (!meshDic.TryGetValue(meshName, out Generic_Mesh_Script genericMesh) || genericMesh == null) {
            genericMesh = new GameObject(meshName, typeof(MeshFilter), typeof(MeshRenderer), typeof(Generic_Mesh_Script)).GetComponent<Generic_Mesh_Script>();
            genericMesh.mesh = new Mesh();
            genericMesh.GetComponent<MeshFilter>().mesh = genericMesh.mesh;
            meshDic[meshName] = genericMesh;
        }
        return genericMesh;
    }

    /// <summary>
    /// The index that the next quad added to this mesh gets.
    /// </summary>
    public static int GetIndex(string meshName) {
        Generic_Mesh_Script genericMesh = Get(meshName);
        return genericMesh.freeIndexStack.Count > 0 ? genericMesh.freeIndexStack.Peek() : genericMesh.quadCount;
    }

    /// <summary>
    /// With updateMesh the mesh takes the change at once, otherwise at the end of the frame.
    /// </summary>
    public static void AddGeneric(string meshName, Vector3 pos, float rot, Vector2 uv00, Vector2 uv11, Vector3 scale, bool updateMesh) {
        Generic_Mesh_Script genericMesh = Get(meshName);
        int index;
        if (genericMesh.freeIndexStack.Count > 0) {
            index = genericMesh.freeIndexStack.Pop();
        } else {
            index = genericMesh.quadCount++;
            genericMesh.Grow();
        }
        UpdateGeneric(meshName, index, pos, rot, uv00, uv11, scale, updateMesh);
    }

    /// <summary>
    /// Shows sprite number spriteIndex of a row of sprites spriteWidth wide in UV; a width of 0
    /// shows the whole texture.
    /// </summary>
    public static void AddGeneric(string meshName, Vector3 pos, float rot, int spriteIndex, float spriteWidth, Vector3 scale, bool updateMesh) {
        Vector2 uv00 = new Vector2(spriteIndex * spriteWidth, 0f);
        Vector2 uv11 = new Vector2(spriteWidth > 0f ? uv00.x + spriteWidth : 1f, 1f);
        AddGeneric(meshName, pos, rot, uv00, uv11, scale, updateMesh);
    }

    /// <summary>
    /// The quad is scale in size, centred on pos and turned by rot degrees.
    /// </summary>
    public static void UpdateGeneric(string meshName, int index, Vector3 pos, float rot, Vector2 uv00, Vector2 uv11, Vector3 scale, bool updateMesh) {
        Generic_Mesh_Script genericMesh = Get(meshName);
        if (index >= genericMesh.quadCount) return;
        Quaternion rotation = Quaternion.Euler(0, 0, rot);
        Vector3 half = scale * .5f;
        int v = index * 4;
        genericMesh.vertices[v] = pos + rotation * new Vector3(-half.x, -half.y);
        genericMesh.vertices[v + 1] = pos + rotation * new Vector3(-half.x, half.y);
        genericMesh.vertices[v + 2] = pos + rotation * new Vector3(half.x, half.y);
        genericMesh.vertices[v + 3] = pos + rotation * new Vector3(half.x, -half.y);
        genericMesh.uv[v] = uv00;
        genericMesh.uv[v + 1] = new Vector2(uv00.x, uv11.y);
        genericMesh.uv[v + 2] = uv11;
        genericMesh.uv[v + 3] = new Vector2(uv11.x, uv00.y);
        genericMesh.SetChanged(updateMesh);
    }

    /// <summary>
    /// The quad shrinks to nothing until its index is given to a new quad. Update and Remove skip
    /// an index from the mesh of an earlier scene.
    /// </summary>
    public static void RemoveGeneric(string meshName, int index) {
        Generic_Mesh_Script genericMesh = Get(meshName);
        if (index >= genericMesh.quadCount) return;
        for (int v = index * 4; v < index * 4 + 4; v++) {
            genericMesh.vertices[v] = Vector3.zero;
        }
        genericMesh.freeIndexStack.Push(index);
        genericMesh.SetChanged(true);
    }

    private void Grow() {
        if (quadCount * 4 <= vertices.Length) return;
        int capacity = Mathf.Max(16, quadCount * 2);
        System.Array.Resize(ref vertices, capacity * 4);
        System.Array.Resize(ref uv, capacity * 4);
        triangles = new int[capacity * 6];
        for (int i = 0; i < capacity; i++) {
            int t = i * 6, v = i * 4;
            triangles[t] = v; triangles[t + 1] = v + 1; triangles[t + 2] = v + 2;
            triangles[t + 3] = v; triangles[t + 4] = v + 2; triangles[t + 5] = v + 3;
        }
    }

    private void SetChanged(bool updateMesh) {
        isChanged = true;
        if (updateMesh) LateUpdate();
    }

    private void LateUpdate() {
        if (!isChanged) return;
        isChanged = false;
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// A quad of a generic mesh thrown from where it spawns, turned at random, that slows evenly
    /// to a stop.
    /// </summary>
    public class SlidingQuad {

        private const float DECELERATION = 200f;

        private readonly string meshName;
        private readonly int index;
        private readonly Vector3 dir;
        private readonly float rot;
        private readonly Vector3 scale;
        private Vector3 position;
        private float speed;

        public SlidingQuad(string meshName, Vector3 position, Vector3 dir, float speed, Vector3 scale) {
            this.meshName = meshName;
            this.position = position;
            this.dir = dir.normalized;
            this.speed = speed;
            this.scale = scale;
            rot = Random.Range(0f, 360f);
            index = GetIndex(meshName);
            AddGeneric(meshName, position, rot, Vector2.zero, Vector2.one, scale, false);
        }

        public int GetGenericMeshIndex() {
            return index;
        }

        public Vector3 GetFinalPositionEstimate() {
            return position + dir * (speed * speed / (2f * DECELERATION));
        }

        /// <summary>
        /// Returns true once it has stopped.
        /// </summary>
        public bool Update(float deltaTime) {
            float newSpeed = Mathf.Max(0f, speed - DECELERATION * deltaTime);
            position += dir * ((speed * speed - newSpeed * newSpeed) / (2f * DECELERATION));
            speed = newSpeed;
            UpdateGeneric(meshName, index, position, rot, Vector2.zero, Vector2.one, scale, false);
            return speed <= 0f;
        }
    }
}
