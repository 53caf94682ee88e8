using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>One run of the player: scene loading, frames and the typed commands (frames, click, rclick, drag, rdrag, key, mouse, type, show, quit).</summary>
public class HostSession {
    private readonly TextWriter output;

    public HostSession(TextWriter output) { this.output = output; }

    public bool QuitRequested { get { return EngineHost.QuitRequested; } }

    /// <summary>Loads a scene as the player's first scene; with a scene type, V_GameScene starts through V_GameHandler.Load as the editor would.</summary>
    public void Start(string sceneName, string sceneType) {
        Assembly.Load("Game");
        EngineHost.Reset();
        Directory.CreateDirectory(Application.dataPath);
        try {
            if (sceneType != null) {
                Type handler = ViewLoader.FindType("V_GameHandler") ?? throw new InvalidOperationException("V_GameHandler is not in the build");
                object type = Enum.Parse(handler.GetNestedType("SceneType"), sceneType);
                handler.GetMethod("Load", new[] { type.GetType() }).Invoke(null, new[] { type });
            } else {
                SceneManager.LoadScene(sceneName);
            }
            EngineHost.Step();
        } catch (Exception e) {
            output.WriteLine("Scene " + sceneName + " could not load: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.Message : e.Message));
        }
    }

    public void Command(string line) {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        try {
            switch (parts[0]) {
                case "": break;
                case "frames": EngineHost.Run(int.Parse(arg)); break;
                case "click": Click(arg, PointerEventData.InputButton.Left); break;
                case "rclick": Click(arg, PointerEventData.InputButton.Right); break;
                case "drag": Drag(arg, 0); break;
                case "rdrag": Drag(arg, 1); break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                    EngineHost.PressKey(key);
                    EngineHost.Step();
                    EngineHost.ReleaseKey(key);
                    EngineHost.Step();
                    break;
                case "mouse":
                    string[] xy = arg.Split(' ');
                    EngineHost.MousePosition(float.Parse(xy[0]), float.Parse(xy[1]));
                    break;
                case "type": Type(arg); break;
                case "show": Show(arg); break;
                case "quit": Application.Quit(); break;
                default: output.WriteLine("Unknown command: " + parts[0]); break;
            }
        } catch (Exception e) {
            output.WriteLine("Command failed: " + e.Message);
        }
    }

    /// <summary>The mouse button held from one screen point to another over five frames (the same point twice: a click on the world there).</summary>
    private void Drag(string arg, int button) {
        float[] p = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        EngineHost.MousePosition(p[0], p[1]);
        EngineHost.Step();
        EngineHost.MouseButton(button, true);
        EngineHost.Step();
        for (int i = 1; i <= 5; i++) {
            EngineHost.MousePosition(p[0] + (p[2] - p[0]) * i / 5f, p[1] + (p[3] - p[1]) * i / 5f);
            EngineHost.Step();
        }
        EngineHost.MouseButton(button, false);
        EngineHost.Step();
    }

    /// <summary>Pointer enter, down, up and click on the object's handlers, then one frame.</summary>
    public void Click(string path, PointerEventData.InputButton button) {
        GameObject target = Find(path) ?? throw new InvalidOperationException("No active object " + path);
        Vector3 mouseBefore = Input.mousePosition;
        bool world = !(target.transform is RectTransform) && Camera.main != null;
        if (world) {
            // A world object reacts to the mouse over its collider: the mouse moves onto it first,
            // and back once clicked, so the next click on a window does not click the object too.
            Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
            EngineHost.MousePosition(screen.x, screen.y);
            EngineHost.Step();
        }
        EventSystem.pointerTarget = target;
        var eventData = new PointerEventData { button = button, position = Input.mousePosition };
        Component[] handlers = target.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        foreach (Component c in handlers) {
            (c as IPointerEnterHandler)?.OnPointerEnter(eventData);
            (c as IPointerDownHandler)?.OnPointerDown(eventData);
        }
        EngineHost.MouseButton((int)button, true);
        EngineHost.Step();
        foreach (Component c in handlers) {
            (c as IPointerUpHandler)?.OnPointerUp(eventData);
            (c as IPointerClickHandler)?.OnPointerClick(eventData);
        }
        EngineHost.MouseButton((int)button, false);
        EngineHost.Step();
        EventSystem.pointerTarget = null;
        if (world) EngineHost.MousePosition(mouseBefore.x, mouseBefore.y);
    }

    /// <summary>Typed text goes to the focused input field's text, as the keyboard would.</summary>
    private void Type(string text) {
        EngineHost.TypeText(text);
        foreach (UnityEngine.UI.InputField field in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>()) {
            if (field.isFocused) field.Append(text);
        }
        EngineHost.Step();
    }

    /// <summary>An active object by its path from a scene root; `Name#2` picks the second child of that name.</summary>
    public static GameObject Find(string path) {
        string[] parts = path.Trim('/').Split('/');
        foreach (GameObject root in SceneRoots()) {
            if (root.name != parts[0]) continue;
            Transform t = root.transform;
            for (int i = 1; i < parts.Length && t != null; i++) {
                string[] nameIndex = parts[i].Split('#');
                int index = nameIndex.Length > 1 ? int.Parse(nameIndex[1]) : 1;
                t = t.Cast<Transform>().Where(c => c.name == nameIndex[0] && c.gameObject.activeSelf).Skip(index - 1).FirstOrDefault();
            }
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }

    private static GameObject[] SceneRoots() {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }

    /// <summary>Prints the active objects under the path with their text: the screen.</summary>
    public void Show(string path) {
        output.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        if (path.Length > 0) {
            GameObject root = Find(path);
            if (root == null) output.WriteLine("No active object " + path);
            else Show(root.transform, 0);
        } else {
            foreach (GameObject root in SceneRoots()) Show(root.transform, 0);
        }
    }

    private void Show(Transform t, int depth) {
        if (!t.gameObject.activeSelf) return;
        string text = "";
        foreach (Component c in t.GetComponents<Component>()) {
            PropertyInfo p = c.GetType().GetProperty("text", typeof(string));
            FieldInfo f = p == null ? c.GetType().GetField("text") : null;
            string value = p != null ? p.GetValue(c) as string : f?.GetValue(c) as string;
            if (!string.IsNullOrEmpty(value)) text += " \"" + value.Replace("\n", "\\n") + "\"";
        }
        output.WriteLine(new string(' ', depth * 2) + t.name + text);
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
