// Stand-in for the Unity engine: scenes, Resources and the plain view files (src/Resources/**.txt) that stand for prefabs and scenes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement {

    /// <summary>
    /// Scene loads are queued and run by ProcessPending, which builds the new roots from a view
    /// file under the resources folder, destroys old roots not kept by DontDestroyOnLoad, then
    /// registers the new ones; Resources reads the same view files as prefabs, caching each path,
    /// or PNG files as art.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
        public GameObject[] GetRootGameObjects() {
            string n = name;
            return EngineHost.RootObjects().Where(g => g.sceneName == n).ToArray();
        }
    }

    public static class SceneManager {
        private static Scene activeScene = new Scene { name = "", buildIndex = -1 };
        private static string pendingScene;
        private static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() { return activeScene; }

        /// <summary>As in the engine, the load happens at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        /// <summary>
        /// mode is ignored, so an Additive load also replaces the current scene's roots, unlike
        /// Unity, which keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { pendingScene = sceneName; pendingOperation = null; }

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            pendingScene = sceneName;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        internal static void ProcessPending() {
            if (pendingScene == null) return;
            if (pendingOperation != null) {
                pendingOperation.progress = .9f;
                if (!pendingOperation.allowSceneActivation) return;
            }
            string sceneName = pendingScene;
            AsyncOperation operation = pendingOperation;
            pendingScene = null;
            pendingOperation = null;
            LoadNow(sceneName);
            if (operation != null) { operation.progress = 1f; operation.isDone = true; }
        }

        /// <summary>Replaces the scene's root objects (those kept by DontDestroyOnLoad stay) with the scene view's objects.</summary>
        public static void LoadNow(string sceneName) {
            string path = Path.Combine(EngineHost.ResourcesRoot, "Scenes", sceneName + ".txt");
            // A scene with no view file throws here, whereas Unity's LoadScene logs an error and
            // loads nothing.
            if (!File.Exists(path)) throw new InvalidOperationException("Scene '" + sceneName + "' has no view file " + path);
            List<GameObject> roots = ViewLoader.Load(path);
            foreach (GameObject root in EngineHost.RootObjects().ToArray()) {
                if (!root.dontDestroyOnLoad) EngineHost.DestroyNow(root);
            }
            // buildIndex is always 0 after a load, not the scene's place in the build settings as
            // in Unity.
            activeScene = new Scene { name = sceneName, buildIndex = 0 };
            foreach (GameObject root in roots) root.RegisterAsLive();
        }

        internal static void Reset() { pendingScene = null; pendingOperation = null; activeScene = new Scene { name = "", buildIndex = -1 }; }
    }
}

namespace UnityEngine {

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type) {
            string file = Path.Combine(EngineHost.ResourcesRoot, path);
            if (type == typeof(TextAsset)) return File.Exists(file + ".txt") ? new TextAsset(File.ReadAllText(file + ".txt")) : null;
            if (type == typeof(GameObject) || type == typeof(Object)) {
                if (!prefabs.TryGetValue(path, out GameObject prefab) && File.Exists(file + ".txt")) {
                    prefab = ViewLoader.Load(file + ".txt").FirstOrDefault();
                    prefabs[path] = prefab;
                }
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            if (File.Exists(file + ".png")) {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file + ".png"));
                if (type == typeof(Sprite)) return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
                return texture;
            }
            // Art types with no file get a blank placeholder instead of the null Unity returns for
            // a missing asset; other types get null.
            return ViewLoader.Placeholder(type, Path.GetFileName(path));
        }

        /// <summary>
        /// Only the asset at path itself is returned, in a one-element array, whereas Unity treats
        /// path as a folder and returns every asset of type T in it.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object {
            T single = Load<T>(path);
            return single == null ? new T[0] : new[] { single };
        }
    }

    /// <summary>
    /// Reads a view file: one object a line, children indented by two spaces, `Name [inactive]: Component, Component`;
    /// under an object, `.field = Child/Path`, `.field = @Resources/Path` or `.field = value` set inspector fields.
    /// </summary>
    public static class ViewLoader {
        private static readonly Type[] artTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(Font), typeof(Material), typeof(AudioClip), typeof(Mesh) };

        public static List<GameObject> Load(string file) {
            var roots = new List<GameObject>();
            var stack = new List<KeyValuePair<int, GameObject>>();
            var links = new List<Tuple<GameObject, string, string>>();
            foreach (string raw in File.ReadAllLines(file)) {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                int indent = raw.Length - raw.TrimStart().Length;
                string line = raw.Trim();
                while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
                if (line.StartsWith(".")) {
                    int eq = line.IndexOf('=');
                    links.Add(Tuple.Create(stack[stack.Count - 1].Value, line.Substring(1, eq - 1).Trim(), line.Substring(eq + 1).Trim()));
                    continue;
                }
                int colon = line.IndexOf(':');
                string head = colon < 0 ? line : line.Substring(0, colon);
                bool inactive = head.Contains("[inactive]");
                var go = new GameObject(head.Replace("[inactive]", "").Trim(), false);
                if (colon >= 0) {
                    foreach (string typeName in line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0)) {
                        Type type = FindType(typeName);
                        if (type == null) Debug.LogError(Path.GetFileName(file) + ": no class " + typeName + " in the build (" + go.name + ")");
                        else go.AddComponent(type);
                    }
                }
                if (inactive) go.SetActive(false);
                if (stack.Count > 0) go.transform.SetParent(stack[stack.Count - 1].Value.transform, false);
                else roots.Add(go);
                stack.Add(new KeyValuePair<int, GameObject>(indent, go));
            }
            foreach (var link in links) SetField(link.Item1, link.Item2, link.Item3, roots);
            foreach (GameObject root in roots) foreach (GameObject go in root.SelfAndDescendants()) foreach (Component c in go.components) FillArt(c);
            return roots;
        }

        private static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        public static Type FindType(string name) {
            if (typeCache.TryGetValue(name, out Type found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => typeof(Component).IsAssignableFrom(t) && (t.FullName == name || t.Name == name))
                .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
            if (found != null) typeCache[name] = found;
            return found;
        }

        /// <summary>A dotted name (`.astarData.gridGraph.center = 0, 0`) sets a field of an object that a component's public field holds.</summary>
        private static void SetField(GameObject go, string fieldName, string value, List<GameObject> roots) {
            string[] names = fieldName.Split('.');
            foreach (Component c in go.components) {
                object target = c;
                for (int i = 0; i < names.Length - 1 && target != null; i++) target = target.GetType().GetField(names[i])?.GetValue(target);
                if (target == null) continue;
                for (Type t = target.GetType(); t != null; t = t.BaseType) {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    FieldInfo f = t.GetField(names[names.Length - 1], flags);
                    PropertyInfo p = f == null ? t.GetProperty(names[names.Length - 1], flags) : null;
                    if (f == null && (p == null || !p.CanWrite)) continue;
                    Type type = f != null ? f.FieldType : p.PropertyType;
                    object converted = Convert(type, value, go, roots);
                    if (f != null) f.SetValue(target, converted); else p.SetValue(target, converted);
                    return;
                }
            }
            Debug.LogError("View: " + go.name + " has no field " + fieldName);
        }

        private static object Convert(Type type, string value, GameObject go, List<GameObject> roots) {
            if (type == typeof(string)) return value.Replace("\\n", "\n");
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)) {
                float[] n = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).Concat(new[] { 0f, 0f, 1f }).ToArray();
                if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
                return type == typeof(Vector3) ? (object)new Vector3(n[0], n[1], n[2]) : new Color(n[0], n[1], n[2], value.Split(',').Length > 3 ? n[3] : 1f);
            }
            if (type.IsArray) {
                Type element = type.GetElementType();
                string[] parts = value.Split(',').Select(s => s.Trim()).ToArray();
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++) array.SetValue(Convert(element, parts[i], go, roots), i);
                return array;
            }
            if (value.StartsWith("@")) {
                if (!typeof(Component).IsAssignableFrom(type)) return Resources.Load(value.Substring(1), type);
                return (Resources.Load(value.Substring(1), typeof(GameObject)) as GameObject)?.GetComponent(type);
            }
            GameObject target = Resolve(go, value, roots);
            if (target == null) throw new InvalidOperationException("View: no object " + value + " for " + go.name);
            if (type == typeof(GameObject)) return target;
            return target.GetComponent(type);
        }

        private static GameObject Resolve(GameObject go, string path, List<GameObject> roots) {
            Transform t = go.transform.Find(path);
            if (t != null) return t.gameObject;
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = roots.FirstOrDefault(r => r.name == parts[0]) ?? EngineHost.RootObjects().FirstOrDefault(r => r.name == parts[0]);
            if (root == null || parts.Length == 1) return root;
            return root.transform.Find(parts[1])?.gameObject;
        }

        /// <summary>An art field that no line sets is a blank placeholder (an array or List of art holds one), as is art that Resources has no file for.</summary>
        private static void FillArt(Component c) {
            if (c.GetType().Assembly == typeof(ViewLoader).Assembly) return;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (!f.IsPublic && !f.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField")) continue;
                    if (f.GetValue(c) != null) continue;
                    if (artTypes.Contains(f.FieldType)) f.SetValue(c, Placeholder(f.FieldType, f.Name));
                    else if (f.FieldType.IsArray && artTypes.Contains(f.FieldType.GetElementType())) {
                        Array array = Array.CreateInstance(f.FieldType.GetElementType(), 1);
                        array.SetValue(Placeholder(f.FieldType.GetElementType(), f.Name), 0);
                        f.SetValue(c, array);
                    }
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && artTypes.Contains(f.FieldType.GetGenericArguments()[0])) {
                        var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                        list.Add(Placeholder(f.FieldType.GetGenericArguments()[0], f.Name));
                        f.SetValue(c, list);
                    }
                }
            }
        }

        public static Object Placeholder(Type type, string name) {
            Object art;
            // A blank sprite is a 64-pixel tile at one pixel per unit, the scale of the game's world (a map spans ~1000 units).
            if (type == typeof(Sprite)) art = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(.5f, .5f), 1f);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) art = new Texture2D(4, 4);
            else if (type == typeof(Material)) art = new Material(Shader.Find("Sprites/Default"));
            else if (type == typeof(Font)) art = new Font();
            else if (type == typeof(AudioClip)) art = (Object)Activator.CreateInstance(typeof(AudioClip), true);
            else if (type == typeof(Mesh)) art = new Mesh();
            else return null;
            art.name = name;
            return art;
        }
    }
}
