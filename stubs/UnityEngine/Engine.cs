// Stand-in for the Unity engine: the player loop (messages, coroutines, destroy queue), fixed-step Time, host-set Input, Debug, Application, Screen, Camera.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    /// <summary>What the player does around the game's code: the host (and tests) drive frames and input through this.</summary>
    public static class EngineHost {
        private static readonly List<GameObject> liveObjects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Tuple<MonoBehaviour, string, float>> invokes = new List<Tuple<MonoBehaviour, string, float>>();
        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DataPath { get { return Application.dataPath; } set { Application.dataPath = value; } }

        /// <summary>Runs one frame: scene loads, Start, Update, coroutines, LateUpdate, then destroys.</summary>
        public static void Step() {
            Time.Advance();
            SceneManagement.SceneManager.ProcessPending();
            List<Component> running = ActiveComponents();
            foreach (Component c in running) {
                if (c.awoken && !c.started && !c.destroyed && IsRunning(c)) { c.started = true; SendMessage(c, "Start"); }
            }
            foreach (Component c in running) if (c.started && IsRunning(c)) SendMessage(c, "Update");
            StepCoroutines();
            StepInvokes();
            foreach (Component c in ActiveComponents()) if (c.started && IsRunning(c)) SendMessage(c, "LateUpdate");
            SendKeyboardEvents();
            ProcessDestroyQueue();
            Input.EndFrame();
            Time.frameCount++;
        }

        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        /// <summary>Clears every object, queue and input state, as a fresh player start.</summary>
        public static void Reset() {
            foreach (GameObject go in liveObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            liveObjects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void MouseButton(int button, bool down) { Input.MouseButton(button, down); }
        public static void MousePosition(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
        public static void TypeText(string text) { Input.inputString += text; }

        internal static bool IsRunning(Component c) {
            return !c.destroyed && c.go != null && !c.go.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        private static List<Component> ActiveComponents() {
            var list = new List<Component>();
            foreach (GameObject go in liveObjects.ToArray()) if (!go.destroyed && go.activeInHierarchy) list.AddRange(go.components);
            return list;
        }

        internal static IEnumerable<GameObject> AllLiveObjects() { return liveObjects.Where(g => !g.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> RootObjects() { return AllLiveObjects().Where(g => g.transform.parent == null); }

        internal static void Register(GameObject go) {
            go.sceneName = SceneManagement.SceneManager.GetActiveScene().name;
            liveObjects.Add(go);
        }

        internal static void OnActiveChanged(GameObject root, bool active) {
            foreach (GameObject go in root.SelfAndDescendants().ToArray()) {
                if (go.destroyed || (active && !go.activeInHierarchy) || (!active && !go.activeSelf && go != root)) continue;
                foreach (Component c in go.components.ToArray()) {
                    if (active && !c.awoken) Awaken(c);
                    else if (c.awoken && (!(c is Behaviour b) || b.enabled)) SendMessage(c, active ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void Awaken(Component c) {
            if (c.awoken) return;
            c.awoken = true;
            SendMessage(c, "Awake");
            if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) SendMessage(c, "OnEnable");
        }

        internal static void SendMessage(Component c, string message) {
            Type type = c.GetType();
            string key = type.FullName + "." + message;
            if (!messageCache.TryGetValue(key, out MethodInfo method)) {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messageCache[key] = method;
            }
            if (method == null) return;
            try {
                object result = method.Invoke(c, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Nothing is drawn, so OnGUI runs only to hand this frame's keyboard events to the components that read them.</summary>
        private static void SendKeyboardEvents() {
            var events = Input.KeyEvents();
            if (events.Count == 0) return;
            List<Component> running = ActiveComponents();
            foreach (Event e in events) {
                Event.current = e;
                foreach (Component c in running) if (c.started && IsRunning(c)) SendMessage(c, "OnGUI");
            }
            Event.current = null;
        }

        internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

        private static void ProcessDestroyQueue() {
            foreach (var entry in destroyQueue.ToArray()) {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            if (obj is GameObject go) {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                foreach (GameObject g in go.SelfAndDescendants().ToArray()) {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                    liveObjects.Remove(g);
                }
            } else if (obj is Transform) {
                DestroyNow(((Transform)obj).gameObject);
            } else if (obj is Component component) {
                DestroyComponent(component);
                component.go.components.Remove(component);
            } else {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c) {
            if (c.destroyed) return;
            if (c.awoken) {
                if (c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) SendMessage(c, "OnDisable");
                SendMessage(c, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) { foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true; }

        private static object waitingOn(Coroutine co) { return co.stack.Count > 0 ? co.stack.Peek().Current : null; }

        private static void Advance(Coroutine co) {
            while (!co.done && co.stack.Count > 0) {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext()) {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
        }

        private static bool IsWaitOver(object wait) {
            if (wait == null) return true;
            if (wait is AsyncOperation op) return op.isDone;
            PropertyInfo keepWaiting = wait.GetType().GetProperty("keepWaiting");
            if (keepWaiting != null) return !(bool)keepWaiting.GetValue(wait);
            PropertyInfo isDone = wait.GetType().GetProperty("isDone");
            return isDone == null || (bool)isDone.GetValue(wait);
        }

        private static void StepCoroutines() {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (!co.done && IsWaitOver(waitingOn(co))) Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) {
            invokes.Add(Tuple.Create(owner, method, Time.time + delay));
        }

        private static void StepInvokes() {
            foreach (var entry in invokes.ToArray()) {
                if (entry.Item3 > Time.time) continue;
                invokes.Remove(entry);
                if (entry.Item1 != null) SendMessage(entry.Item1, entry.Item2);
            }
        }
    }

    public static class Time {
        public const float FrameTime = 1f / 30f;
        private static float scale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Returns the simulated unscaled clock, so it moves only as the host steps frames; Unity
        /// gives the real seconds elapsed since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void Advance() {
            // Every frame counts as exactly one thirtieth of a second, whatever time really
            // passed; Unity measures the real time between frames, so its deltaTime varies.
            unscaledDeltaTime = FrameTime;
            deltaTime = FrameTime * scale;
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
        }
        internal static void Reset() { scale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; frameCount = 0; }
    }

    public static class Input {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static Vector3 mousePosition { get; internal set; }
        public static string inputString { get; internal set; } = "";
        public static bool anyKey { get { return held.Count > 0 || mouseHeld.Any(b => b); } }
        public static bool anyKeyDown { get { return down.Count > 0 || mouseDown.Any(b => b); } }

        /// <summary>
        /// Only keys pressed through EngineHost are held here, so KeyCode.Mouse0 to Mouse2 never
        /// read true, unlike Unity, where those codes report the mouse buttons.
        /// </summary>
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        /// <summary>Axes and buttons of the engine's input manager belong to joysticks and the wheel: none is connected.</summary>
        public static float GetAxis(string axisName) { return 0f; }
        /// <summary>
        /// Ignores the button name and always gives false; Unity looks the name up in its input
        /// settings.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return false; }

        /// <summary>A key event for each key pressed this frame, then a key and a character event for each typed character, as the engine sends them.</summary>
        internal static List<Event> KeyEvents() {
            EventModifiers modifiers = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift) ? EventModifiers.Shift : EventModifiers.None;
            var events = down.Select(k => new Event { keyCode = k, modifiers = modifiers }).ToList();
            foreach (char c in inputString) {
                events.Add(new Event { keyCode = KeyCodeOf(c), modifiers = char.IsUpper(c) || c == '_' ? EventModifiers.Shift : modifiers });
                events.Add(new Event { character = c, modifiers = modifiers });
            }
            return events;
        }
        private static KeyCode KeyCodeOf(char c) {
            char lower = char.ToLowerInvariant(c);
            if (lower >= 'a' && lower <= 'z') return KeyCode.A + (lower - 'a');
            if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
            switch (c) {
                case ' ': return KeyCode.Space;
                case '-': return KeyCode.Minus;
                case '_': return KeyCode.Underscore;
                case '.': return KeyCode.Period;
                default: return KeyCode.None;
            }
        }

        internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        internal static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        internal static void MouseButton(int button, bool isDown) {
            if (isDown && !mouseHeld[button]) mouseDown[button] = true;
            if (!isDown && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = isDown;
        }
        internal static void EndFrame() {
            down.Clear();
            up.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
            inputString = "";
        }
        internal static void Reset() { held.Clear(); Array.Clear(mouseHeld, 0, 3); EndFrame(); mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f); }
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Period = 46,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Underscore = 95,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
        /// <summary>
        /// Draws nothing; Unity draws these lines in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5 }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4 }

    /// <summary>The keyboard event that OnGUI reads; null outside OnGUI.</summary>
    public class Event {
        public static Event current { get; internal set; }
        public EventType type = EventType.KeyDown;
        public KeyCode keyCode;
        public char character;
        public EventModifiers modifiers;
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application {
        public static string dataPath { get; internal set; } = Path.Combine(Directory.GetCurrentDirectory(), "game_Data");
        /// <summary>
        /// Always a Linux player and never the editor, whatever machine runs the code; Unity
        /// reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Stored only, since frames advance when the host steps them, while Unity uses this value
        /// to pace its frames.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>There is no browser here: the address is printed.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() {
            Console.WriteLine("Application.Quit");
            EngineHost.QuitRequested = true;
        }
    }

    public static class SystemInfo {
        /// <summary>
        /// Megabytes of memory the .NET garbage collector reports as available, which can differ
        /// from the installed memory that Unity reports.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>No graphics device: the stand-in reports a plain card that is not low on memory.</summary>
        public static int graphicsMemorySize { get { return 2048; } }
        /// <summary>
        /// Fixed text, where Unity reports the real graphics device.
        /// </summary>
        public static string graphicsDeviceVendor { get { return "none"; } }
        public static string graphicsDeviceName { get { return "no graphics device (stand-in)"; } }
    }

    public static class Screen {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) {
            // The new size shows in width and height at once; in Unity it shows only after the
            // current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor {
        public static bool visible { get; set; } = true;
    }

    public class AsyncOperation {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        public float nearClipPlane = .3f;
        public float farClipPlane = 1000f;
        public float depth;
        public bool orthographic = true;
        public Color backgroundColor;
        public CameraClearFlags clearFlags;
        public RenderTexture targetTexture;

        private static Camera mainCamera;
        private static int mainCameraFrame = -1;

        /// <summary>Looked up once a frame, as the search goes through every object.</summary>
        public static Camera main {
            get {
                // Besides the MainCamera tag, a camera named "Main Camera" is accepted, and then
                // any enabled camera; Unity returns null when no enabled camera carries the tag.
                if (mainCameraFrame == Time.frameCount && mainCamera != null && mainCamera.isActiveAndEnabled) return mainCamera;
                Camera[] cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                mainCamera = cameras.FirstOrDefault(c => c.tag == "MainCamera" || c.name == "Main Camera") ?? cameras.FirstOrDefault();
                mainCameraFrame = Time.frameCount;
                return mainCamera;
            }
        }
        public float aspect { get { return (targetTexture != null ? targetTexture.width : Screen.width) / (float)(targetTexture != null ? targetTexture.height : Screen.height); } }
        private float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        private float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            // Gives the point for an unrotated orthographic camera even when orthographic is false
            // or the camera is turned, while Unity applies the camera's real projection and
            // rotation.
            float unitsPerPixel = orthographicSize * 2f / PixelHeight;
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - PixelWidth / 2f) * unitsPerPixel, cam.y + (position.y - PixelHeight / 2f) * unitsPerPixel, cam.z + position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            // Like ScreenToWorldPoint, this assumes an unrotated orthographic camera whatever the
            // orthographic flag says, where Unity uses the camera's real projection and rotation.
            float pixelsPerUnit = PixelHeight / (orthographicSize * 2f);
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) * pixelsPerUnit + PixelWidth / 2f, (position.y - cam.y) * pixelsPerUnit + PixelHeight / 2f, position.z - cam.z);
        }
        /// <summary>Nothing is drawn.</summary>
        public void Render() { }
    }
}
