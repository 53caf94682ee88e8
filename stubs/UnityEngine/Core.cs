// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform) with a real tree, messages and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b) {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null); }
        /// <summary>
        /// worldPositionStays is ignored and the clone always keeps its local position under
        /// parent, whereas Unity keeps the world position when it is true.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, position, rotation); }

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation = null) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) {
                // Anything that is neither GameObject nor Component is copied with
                // MemberwiseClone, so every field, serialized or not, is copied shallowly and
                // lists or arrays stay shared with the original; Unity's Instantiate copies only
                // serialized data and gives the copy its own collections.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = GameObject.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            GameObject.RemapReferences(map);
            clone.RegisterAsLive();
            return original is GameObject ? clone : (Object)map[original];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (obj == null) return;
            EngineHost.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (obj != null) EngineHost.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this marks its root instead, whereas Unity only warns that the
            // call works on root objects.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object {
            var list = new List<T>();
            foreach (GameObject go in EngineHost.AllLiveObjects()) {
                if (!go.activeInHierarchy) continue;
                if (go is T t) list.Add(t);
                foreach (Component c in go.components) if (c is T tc) list.Add(tc);
            }
            return list.ToArray();
        }
    }

    public class Component : Object {
        internal GameObject go;
        internal bool awoken, started;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string tag) { return go.tag == tag; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component {
        private bool isEnabled = true;
        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null && go.activeInHierarchy && awoken) EngineHost.SendMessage(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && go.activeInHierarchy; } }
    }

    public sealed class Coroutine {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }
        public void Invoke(string methodName, float time) {
            EngineHost.Invoke(this, methodName, time);
        }
        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        private Transform tr;
        private bool selfActive = true;
        internal bool dontDestroyOnLoad;
        internal bool live;
        internal string sceneName;

        /// <summary>
        /// Any string is taken as a tag here; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true) {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool live) {
            this.name = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            if (live) RegisterAsLive();
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return selfActive; } }
        public bool activeInHierarchy { get { return selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            if (selfActive == value) return;
            bool wasActive = activeInHierarchy;
            selfActive = value;
            if (live && wasActive != activeInHierarchy) EngineHost.OnActiveChanged(this, activeInHierarchy);
        }

        internal void RegisterAsLive() {
            foreach (GameObject go in SelfAndDescendants()) {
                if (go.live) continue;
                go.live = true;
                EngineHost.Register(go);
            }
            if (activeInHierarchy) EngineHost.OnActiveChanged(this, true);
        }

        internal IEnumerable<GameObject> SelfAndDescendants() {
            yield return this;
            foreach (Transform child in tr.children.ToArray()) {
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) {
            if (typeof(Transform).IsAssignableFrom(type)) {
                if (type == typeof(RectTransform) && !(tr is RectTransform)) ReplaceTransform(new RectTransform());
                return tr;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            c.name = name;
            components.Add(c);
            // Only TextMesh gets a companion component. [RequireComponent] on other types is not
            // honoured, whereas Unity adds the required components.
            if (c is TextMesh && GetComponent<MeshRenderer>() == null) AddComponent(typeof(MeshRenderer));
            if (live && activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        internal void ReplaceTransform(Transform newTransform) {
            newTransform.go = this;
            newTransform.CopyFrom(tr);
            components[components.IndexOf(tr)] = newTransform;
            tr = newTransform;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) {
            return SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
        public T GetComponentInParent<T>() {
            // Inactive objects on the way up are searched too; Unity's GetComponentInParent
            // without includeInactive skips them.
            for (Transform t = tr; t != null; t = t.parent) {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name) {
            foreach (GameObject go in EngineHost.AllLiveObjects()) {
                if (go.activeInHierarchy && go.transform.parent == null && name.Contains("/")) {
                    string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                    if (go.name == parts[0]) { Transform t = go.transform.Find(parts[1]); if (t != null) return t.gameObject; }
                } else if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<object, object> map) {
            var clone = new GameObject(source.name, false);
            clone.selfActive = source.selfActive;
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (source.tr is RectTransform) clone.ReplaceTransform(new RectTransform());
            clone.tr.CopyFrom(source.tr);
            map[source] = clone;
            map[source.tr] = clone.tr;
            foreach (Component c in source.components) {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                CopyFields(c, copy);
                copy.go = clone;
                copy.awoken = copy.started = false;
                copy.destroyed = false;
                clone.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.tr.children) {
                GameObject childClone = CloneTree(child.gameObject, map);
                childClone.tr.SetParent(clone.tr, false);
            }
            return clone;
        }

        private static readonly Assembly engineAssembly = typeof(GameObject).Assembly;

        private static IEnumerable<FieldInfo> InstanceFields(Type type) {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
            }
        }

        /// <summary>Engine components copy all their state; game scripts copy what the engine serializes: public and [SerializeField] fields.</summary>
        private static void CopyFields(Component from, Component to) {
            foreach (FieldInfo f in InstanceFields(from.GetType())) {
                bool serialized = f.DeclaringType.Assembly == engineAssembly
                    || (f.IsPublic || f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField")) && IsSerializable(f.FieldType);
                // The value is copied as is, so a serialized List<int> or [Serializable] class
                // instance ends up shared by original and clone. Only arrays and List<> of Objects
                // get fresh copies later, in RemapReferences, whereas Unity gives the clone its
                // own copy of all serialized data.
                if (serialized && !f.IsInitOnly && !f.IsNotSerialized) f.SetValue(to, f.GetValue(from));
            }
        }

        private static bool IsSerializable(Type type) {
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(type) && (type.IsPrimitive || type.IsEnum || type == typeof(string)
                || typeof(Object).IsAssignableFrom(type) || type.Assembly == engineAssembly || type.IsSerializable);
        }

        internal static void RemapReferences(Dictionary<object, object> map) {
            foreach (object copy in map.Values.ToArray()) {
                if (!(copy is Component) || copy is Transform) continue;
                // Only fields declared on the component itself are remapped. An Object reference
                // held inside a nested serializable class still points into the original tree,
                // whereas Unity remaps such references too.
                foreach (FieldInfo f in InstanceFields(copy.GetType())) {
                    object value = f.GetValue(copy);
                    if (value == null || f.IsInitOnly) continue;
                    if (value is Object && map.TryGetValue(value, out object mapped)) f.SetValue(copy, mapped);
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) {
                        Array newArray = (Array)array.Clone();
                        for (int i = 0; i < newArray.Length; i++) {
                            object item = newArray.GetValue(i);
                            if (item != null && map.TryGetValue(item, out object m)) newArray.SetValue(m, i);
                        }
                        f.SetValue(copy, newArray);
                    } else if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0])) {
                        IList newList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object item in list) newList.Add(item != null && map.TryGetValue(item, out object m) ? m : item);
                        f.SetValue(copy, newList);
                    }
                }
            }
        }
    }

    public class Transform : Component, IEnumerable {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal virtual void CopyFrom(Transform other) {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// foreach walks a copy of the child list taken when it starts, so reparenting children
        /// inside the loop still visits each one. Unity's enumerator reads the live list by index
        /// and skips children that shift down during the loop.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays) {
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = go.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            // No OnTransformParentChanged or OnTransformChildrenChanged message is sent, unlike
            // Unity.
            if (newParent != null && newParent.go.live && !go.live) go.RegisterAsLive();
            else if (go.live && wasActive != go.activeInHierarchy) EngineHost.OnActiveChanged(go, go.activeInHierarchy);
        }
        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentTransform == null ? localRotation : Mul(parentTransform.rotation, localRotation); }
            set { localRotation = parentTransform == null ? value : Mul(Inverse(parentTransform.rotation), value); }
        }
        public Vector3 eulerAngles { get { return ToEuler(rotation); } set { rotation = FromEuler(value); } }
        public Vector3 localEulerAngles { get { return ToEuler(localRotation); } set { localRotation = FromEuler(value); } }
        public Vector3 lossyScale {
            get {
                Vector3 s = localScale;
                for (Transform p = parentTransform; p != null; p = p.parentTransform) s = Vector3.Scale(s, p.localScale);
                return s;
            }
        }
        public Vector3 up { get { return Rotate(rotation, Vector3.up); } }
        public Vector3 right { get { return Rotate(rotation, Vector3.right); } }
        public Vector3 forward { get { return Rotate(rotation, new Vector3(0, 0, 1)); } }

        /// <summary>
        /// Scale is applied once, as the combined lossyScale, before the combined rotation. This
        /// agrees with Unity's per-level transform chain only when no rotation sits below a parent
        /// with non-uniform scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) { return position + Rotate(rotation, Vector3.Scale(point, lossyScale)); }
        public Vector3 InverseTransformPoint(Vector3 point) {
            Vector3 p = Rotate(Inverse(rotation), point - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
        }
        public void Rotate(Vector3 eulers) { localRotation = Mul(localRotation, FromEuler(eulers)); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.go.name == part && !c.go.destroyed);
                if (t == null) return null;
            }
            return t;
        }
        public void SetAsLastSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Add(this); } }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetSiblingIndex(int index) {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(Math.Max(index, 0), parentTransform.children.Count), this);
        }
        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform other) { for (Transform t = this; t != null; t = t.parentTransform) if (t == other) return true; return false; }

        // Quaternion arithmetic on the struct's fields (x, y, z, w), Unity's conventions (Euler order Z, X, Y in degrees).
        internal static Quaternion Mul(Quaternion a, Quaternion b) {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Vector3 Rotate(Quaternion q, Vector3 v) {
            if (q.x == 0f && q.y == 0f && q.z == 0f) return v;
            Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
        internal static Quaternion FromEuler(Vector3 e) {
            float d = (float)Math.PI / 360f;
            Quaternion qx = new Quaternion((float)Math.Sin(e.x * d), 0, 0, (float)Math.Cos(e.x * d));
            Quaternion qy = new Quaternion(0, (float)Math.Sin(e.y * d), 0, (float)Math.Cos(e.y * d));
            Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(e.z * d), (float)Math.Cos(e.z * d));
            return Mul(Mul(qy, qx), qz);
        }
        internal static Vector3 ToEuler(Quaternion q) {
            float r = 180f / (float)Math.PI;
            float sinX = 2f * (q.w * q.x - q.y * q.z);
            float x = Math.Abs(sinX) >= 1f ? (float)Math.CopySign(Math.PI / 2, sinX) : (float)Math.Asin(sinX);
            float y = (float)Math.Atan2(2f * (q.w * q.y + q.x * q.z), 1f - 2f * (q.x * q.x + q.y * q.y));
            float z = (float)Math.Atan2(2f * (q.w * q.z + q.x * q.y), 1f - 2f * (q.x * q.x + q.z * q.z));
            return new Vector3(Wrap(x * r), Wrap(y * r), Wrap(z * r));
        }
        private static float Wrap(float angle) { angle %= 360f; if (angle < 0f) angle += 360f; return angle > 359.9995f ? 0f : angle; }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// The anchors are stored and copied but never read. anchoredPosition is just
        /// localPosition's x and y, and rect and the offsets take their size from sizeDelta alone,
        /// which agrees with Unity only while both anchors are one point at the parent's pivot.
        /// </summary>
        public Vector2 anchorMin = new Vector2(.5f, .5f);
        public Vector2 anchorMax = new Vector2(.5f, .5f);
        public Vector2 pivot = new Vector2(.5f, .5f);

        internal override void CopyFrom(Transform other) {
            base.CopyFrom(other);
            if (other is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
        }
        public Vector2 anchoredPosition {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        public Vector2 offsetMin {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
        }
        public Vector2 offsetMax {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
        }
    }
}
