using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

/// <summary>
/// Shared helpers: save strings, colours, transforms, randomness, events and debug drawing.
/// </summary>
public static class MyUtils {

    public delegate void DelVoid();
    public delegate bool DelBool();
    public delegate float DelFloat();
    public delegate Vector3 DelVector3();
    public delegate void DelVoid_Bool(bool b);
    public delegate void DelVoid_String(string s);

    public static readonly Action EmptyAction = () => { };

    [Serializable]
    public struct PosXY_Int {
        public int x;
        public int y;

        public PosXY_Int(int x, int y) {
            this.x = x;
            this.y = y;
        }
        public PosXY_Int(Vector3 position) : this(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)) { }

        public float Length => Mathf.Sqrt(x * x + y * y);
        public Vector3 GetVector3() => new Vector3(x, y);

        public static PosXY_Int operator +(PosXY_Int a, PosXY_Int b) => new PosXY_Int(a.x + b.x, a.y + b.y);
        public static PosXY_Int operator -(PosXY_Int a, PosXY_Int b) => new PosXY_Int(a.x - b.x, a.y - b.y);
        public static bool operator ==(PosXY_Int a, PosXY_Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(PosXY_Int a, PosXY_Int b) => !(a == b);
        public override bool Equals(object obj) => obj is PosXY_Int other && this == other;
        public override int GetHashCode() => x * 73856093 ^ y * 19349663;
        public override string ToString() => x + "," + y;
    }

    public struct MinMax {
        public int min;
        public int max;

        public MinMax(int min, int max) {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>
    /// Subscribes to an event through its SubUnsubHandler and adds the matching unsubscribe to a
    /// clear action, so one call to that action removes everything a window or goal added.
    /// </summary>
    public static class EventHandlerClass {
        public class SubUnsubHandler {
            public readonly Action<EventHandler> sub;
            public readonly Action<EventHandler> unsub;

            public SubUnsubHandler(Action<EventHandler> sub, Action<EventHandler> unsub) {
                this.sub = sub;
                this.unsub = unsub;
            }
        }

        public static void Create(SubUnsubHandler subUnsubHandler, Action action, ref Action clearAction) {
            Create(subUnsubHandler, (object sender, EventArgs e) => action(), ref clearAction);
        }
        /// <summary>
        /// The optional parameter is unused: it makes a parameterless "delegate { }" bind to the
        /// Action overload instead of being ambiguous.
        /// </summary>
        public static void Create(SubUnsubHandler subUnsubHandler, EventHandler handler, ref Action clearAction, bool unused = false) {
            subUnsubHandler.sub(handler);
            clearAction += () => subUnsubHandler.unsub(handler);
        }
    }

    public static class EventHandlerGenericClass<T> {
        public class SubUnsubHandler {
            public readonly Action<EventHandler<T>> sub;
            public readonly Action<EventHandler<T>> unsub;

            public SubUnsubHandler(Action<EventHandler<T>> sub, Action<EventHandler<T>> unsub) {
                this.sub = sub;
                this.unsub = unsub;
            }
        }

        public static void Create(SubUnsubHandler subUnsubHandler, Action<T> action, ref Action clearAction) {
            EventHandler<T> handler = (object sender, T e) => action(e);
            subUnsubHandler.sub(handler);
            clearAction += () => subUnsubHandler.unsub(handler);
        }
    }

    /// <summary>
    /// Runs the test on each raise of the event; the handler removes itself once the test returns
    /// true.
    /// </summary>
    public static void SubUnsubOnTestAction(Func<bool> testAction, EventHandlerClass.SubUnsubHandler subUnsubHandler) {
        EventHandler handler = null;
        handler = (object sender, EventArgs e) => {
            if (testAction()) subUnsubHandler.unsub(handler);
        };
        subUnsubHandler.sub(handler);
    }

    /// <summary>
    /// Calls its action once, when every Single added to it has been set true.
    /// </summary>
    public class BoolGroupTrigger {
        public class Single {
            private readonly BoolGroupTrigger group;
            public bool state;

            public Single(BoolGroupTrigger group) {
                this.group = group;
            }
            public void SetStateTrue() {
                state = true;
                group.TestAllTrue();
            }
        }

        private readonly Action onAllTrue;
        private readonly List<Single> singleList = new List<Single>();
        private bool triggered;

        public BoolGroupTrigger(Action onAllTrue) {
            this.onAllTrue = onAllTrue;
        }
        public Single AddSingle() {
            Single single = new Single(this);
            singleList.Add(single);
            return single;
        }
        private void TestAllTrue() {
            if (triggered || singleList.Any(single => !single.state)) return;
            triggered = true;
            onAllTrue();
        }
    }

    // Save strings

    /// <summary>
    /// Joins the fields between "#NAME_START#" and "#NAME_END#" markers, split by "#NAME_SEP#".
    /// A field may hold another save with the same name: the markers are counted by depth.
    /// </summary>
    public static string SaveStringWithEndpoints(string[] content, string name) {
        return "#" + name + "_START#" + string.Join("#" + name + "_SEP#", content) + "#" + name + "_END#";
    }

    /// <summary>
    /// Gives back the fields of a string written by SaveStringWithEndpoints; a string without the
    /// markers gives no fields.
    /// </summary>
    public static string[] LoadStringWithEndpoints(string save, string name) {
        string start = "#" + name + "_START#", end = "#" + name + "_END#", sep = "#" + name + "_SEP#";
        if (save == null || !save.StartsWith(start) || !save.EndsWith(end) || save.Length < start.Length + end.Length) return new string[0];
        string body = save.Substring(start.Length, save.Length - start.Length - end.Length);
        List<string> fields = new List<string>();
        int depth = 0, fieldStart = 0;
        for (int i = 0; i < body.Length; i++) {
            if (string.CompareOrdinal(body, i, start, 0, start.Length) == 0) {
                depth++;
                i += start.Length - 1;
            } else if (string.CompareOrdinal(body, i, end, 0, end.Length) == 0) {
                depth--;
                i += end.Length - 1;
            } else if (depth == 0 && string.CompareOrdinal(body, i, sep, 0, sep.Length) == 0) {
                fields.Add(body.Substring(fieldStart, i - fieldStart));
                fieldStart = i + sep.Length;
                i += sep.Length - 1;
            }
        }
        fields.Add(body.Substring(fieldStart));
        return fields.ToArray();
    }

    public static string Save_ListEndPoints<T>(List<T> list, Func<T, string> save, string name) {
        return SaveStringWithEndpoints(list.Select(save).ToArray(), name);
    }
    public static List<T> Load_ListEndPoints<T>(string save, Func<string, T> load, string name) {
        string[] fields = LoadStringWithEndpoints(save, name);
        // An empty list is saved with one empty field.
        if (fields.Length == 1 && fields[0] == "") return new List<T>();
        return fields.Select(load).ToList();
    }

    public static string Save_List<T>(this List<T> list, Func<T, string> save, string separator) {
        return string.Join(separator, list.Select(save));
    }
    public static List<T> Load_List<T>(this string save, Func<string, T> load, string separator) {
        if (string.IsNullOrEmpty(save)) return new List<T>();
        return save.SplitString(separator).Select(load).ToList();
    }

    public static string Save_Array<T>(T[] array, Func<T, string> save, string separator) {
        // A null array saves as an empty string (ResourceAmount reads that back as null).
        if (array == null) return "";
        return Save_List(array.ToList(), save, separator);
    }
    public static T[] Load_Array<T>(string save, Func<string, T> load, string separator) {
        return Load_List(save, load, separator).ToArray();
    }

    public static string Save_List_Json<T>(List<T> list, Func<T, string> save) {
        return System.Text.Json.JsonSerializer.Serialize(list.Select(save).ToList());
    }
    public static List<T> Load_List_Json<T>(string saveJson, Func<string, T> load) {
        if (string.IsNullOrEmpty(saveJson)) return new List<T>();
        return System.Text.Json.JsonSerializer.Deserialize<List<string>>(saveJson).Select(load).ToList();
    }

    public static string Save_Dictionary<TKey, TValue>(Dictionary<TKey, TValue> dic, Func<TKey, string> saveKey, Func<TValue, string> saveValue, string keyValueSeparator, string entrySeparator) {
        return string.Join(entrySeparator, dic.Select(entry => saveKey(entry.Key) + keyValueSeparator + saveValue(entry.Value)));
    }
    public static Dictionary<TKey, TValue> Load_Dictionary<TKey, TValue>(string save, Func<string, TKey> loadKey, Func<string, TValue> loadValue, string keyValueSeparator, string entrySeparator) {
        Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
        if (string.IsNullOrEmpty(save)) return dic;
        foreach (string entry in save.SplitString(entrySeparator)) {
            int index = entry.IndexOf(keyValueSeparator, StringComparison.Ordinal);
            dic[loadKey(entry.Substring(0, index))] = loadValue(entry.Substring(index + keyValueSeparator.Length));
        }
        return dic;
    }

    public static string[] SplitString(this string save, string separator) {
        return save.Split(new string[] { separator }, StringSplitOptions.None);
    }

    /// <summary>
    /// Appends value while the array has no entry at index, so older saves with fewer fields load.
    /// </summary>
    public static void StringArrPushIfIndex(int index, ref string[] arr, string value) {
        while (arr.Length <= index) {
            Array.Resize(ref arr, arr.Length + 1);
            arr[arr.Length - 1] = value;
        }
    }

    public static string SaveEnumAsStringInt<T>(T value) where T : Enum {
        return Convert.ToInt32(value).ToString();
    }
    public static T GetEnumFromStringInt<T>(string save) where T : Enum {
        return (T)Enum.ToObject(typeof(T), int.Parse(save));
    }
    public static T GetEnumFromString<T>(string save) where T : struct {
        return (T)Enum.Parse(typeof(T), save);
    }

    public static int Parse_Int(string save) {
        return Parse_Int(save, 0);
    }
    public static int Parse_Int(string save, int defaultValue) {
        return int.TryParse(save, out int result) ? result : defaultValue;
    }

    /// <summary>
    /// Stores a float as a whole number of 1/factor steps; Load_Float must use the same factor.
    /// </summary>
    public static string Save_Float(float value, float factor) {
        return Mathf.RoundToInt(value * factor).ToString();
    }
    public static float Load_Float(string save, float factor) {
        return int.Parse(save) / factor;
    }

    public static string Save_Vector2(Vector2 value, float factor) {
        return Save_Float(value.x, factor) + "," + Save_Float(value.y, factor);
    }
    public static Vector2 Load_Vector2(string save, float factor) {
        string[] split = save.Split(',');
        return new Vector2(Load_Float(split[0], factor), Load_Float(split[1], factor));
    }

    public static string Save_Vector3(Vector3 value) {
        return string.Join(",", new[] { value.x, value.y, value.z }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));
    }
    public static Vector3 Load_Vector3(string save) {
        float[] f = save.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(f[0], f[1], f[2]);
    }

    public static string Save_Bool(bool value) {
        return value ? "1" : "0";
    }
    public static bool Load_Bool(string save) {
        return save == "1";
    }

    // Colours

    public static Color GetColor255(float r, float g, float b, float a = 255f) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// Reads "RRGGBB" or "RRGGBBAA" hex; without alpha digits the colour is opaque.
    /// </summary>
    public static Color GetColorFromString(string color) {
        float Channel(int index) => int.Parse(color.Substring(index * 2, 2), NumberStyles.HexNumber) / 255f;
        return new Color(Channel(0), Channel(1), Channel(2), color.Length >= 8 ? Channel(3) : 1f);
    }
    public static Color GetColorFromString_Alpha(string color) {
        return GetColorFromString(color);
    }

    /// <summary>
    /// Gives "RRGGBB" hex, without alpha.
    /// </summary>
    public static string GetStringFromColor(Color color) {
        return Mathf.RoundToInt(color.r * 255f).ToString("X2") + Mathf.RoundToInt(color.g * 255f).ToString("X2") + Mathf.RoundToInt(color.b * 255f).ToString("X2");
    }

    /// <summary>
    /// Multiplies every pixel's colour by the tint, keeping its alpha.
    /// </summary>
    public static void TintColorArray(Color[] colorArr, Color tint) {
        for (int i = 0; i < colorArr.Length; i++) {
            colorArr[i] = new Color(colorArr[i].r * tint.r, colorArr[i].g * tint.g, colorArr[i].b * tint.b, colorArr[i].a);
        }
    }
    /// <summary>
    /// Tints only the pixels where the mask is not transparent.
    /// </summary>
    public static void TintColorArrayInsideMask(Color[] colorArr, Color tint, Color[] maskArr) {
        for (int i = 0; i < colorArr.Length; i++) {
            if (maskArr[i].a > 0f) {
                colorArr[i] = new Color(colorArr[i].r * tint.r, colorArr[i].g * tint.g, colorArr[i].b * tint.b, colorArr[i].a);
            }
        }
    }
    /// <summary>
    /// Draws the top array over the base array: every non-transparent top pixel replaces the base one.
    /// </summary>
    public static void MergeColorArrays(Color[] baseArr, Color[] topArr) {
        for (int i = 0; i < baseArr.Length; i++) {
            if (topArr[i].a > 0f) baseArr[i] = topArr[i];
        }
    }

    public static string GetPercentString(float ratio, bool includeSign) {
        return Mathf.RoundToInt(ratio * 100f) + (includeSign ? "%" : "");
    }

    // Transforms and UI

    /// <summary>
    /// Copies a UI template under parent at the anchored position.
    /// </summary>
    public static Transform CloneTransform(this Transform copy, Transform parent, string name, Vector2 anchoredPosition, bool setActiveTrue = true) {
        Transform clone = UnityEngine.Object.Instantiate(copy.gameObject, parent).transform;
        clone.name = name;
        if (setActiveTrue) clone.gameObject.SetActive(true);
        clone.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        return clone;
    }
    public static Transform CloneTransform(this Transform copy, string name, Vector2 anchoredPosition) {
        return CloneTransform(copy, copy.parent, name, anchoredPosition);
    }

    /// <summary>
    /// Destroys every child except those with one of the given names (the templates).
    /// </summary>
    public static void DestroyChildren(this Transform parent, params string[] ignoreNames) {
        foreach (Transform child in parent) {
            if (!ignoreNames.Contains(child.name)) UnityEngine.Object.Destroy(child.gameObject);
        }
    }
    /// <summary>
    /// Renames the children before destroying them, so Find no longer sees them during this frame.
    /// </summary>
    public static void DestroyChildrenRandomizeNames(Transform parent) {
        foreach (Transform child in parent) {
            child.name = GetIdStringLong();
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void Center(Transform transform) {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Sizes the scrolled container to hold count rows of the given height.
    /// </summary>
    public static void SetupScrollingArea(Transform container, float rowHeight, int count) {
        RectTransform rectTransform = container.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rowHeight * count);
    }

    public static void AddTooltip(UI_Bar bar, Func<string> getTooltip) {
        Tooltip_UI.AddTip(bar, getTooltip);
    }

    public static void LeanTweenBubble(GameObject gameObject) {
        LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1f), .1f).setEase(LeanTweenType.easeOutQuart);
    }
    public static void LeanTweenBubble(Transform transform) {
        LeanTweenBubble(transform.gameObject);
    }
    public static void LeanTweenOut(GameObject gameObject) {
        LeanTween.scale(gameObject, Vector3.one, .1f).setEase(LeanTweenType.easeOutQuart);
    }

    /// <summary>
    /// Fades the image's alpha from alphaStart to alphaEnd over time seconds.
    /// </summary>
    public static void CreateImageAlphaAnimation(Image image, Color color, float alphaStart, float alphaEnd, float time) {
        image.color = new Color(color.r, color.g, color.b, alphaStart);
        LeanTween.value(image.gameObject, alphaStart, alphaEnd, time).setOnUpdate((float alpha) => {
            image.color = new Color(color.r, color.g, color.b, alpha);
        });
    }

    /// <summary>
    /// Lists the folder's files with the extension in a pick window and hands back the chosen
    /// file's full path.
    /// </summary>
    public static void PickFile(string title, string folderPath, string extension, Action onCancel, Action<string> onPick) {
        Misc_PickOption.Option[] options = Directory.GetFiles(folderPath, "*." + extension)
            .Select(file => new Misc_PickOption.Option(file, Path.GetFileName(file))).ToArray();
        Misc_PickOption.Show(options, (Misc_PickOption.Option option) => onPick((string)option.value), title, onCancel);
    }

    public static Vector3 GetWorldPositionFromUI() {
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        position.z = 0f;
        return position;
    }
    /// <summary>
    /// The mouse position on the z = 0 plane, for a camera that looks along z.
    /// </summary>
    public static Vector3 GetWorldPositionFromUI_Perspective() {
        Camera camera = Camera.main;
        Vector3 position = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -camera.transform.position.z));
        position.z = 0f;
        return position;
    }

    // Randomness

    public static bool TestChance(int chance, int total) {
        return UnityEngine.Random.Range(0, total) < chance;
    }
    public static Vector3 GetRandomDir() {
        return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    }
    public static Vector3 GetRandomPositionWithinRectangle(float xMin, float xMax, float yMin, float yMax) {
        return new Vector3(UnityEngine.Random.Range(xMin, xMax), UnityEngine.Random.Range(yMin, yMax));
    }
    public static T GetRandomItemFromArray<T>(T[] array) {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
    public static T GetRandomItemFromList<T>(List<T> list) {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// Swaps random pairs of entries the given number of times.
    /// </summary>
    public static void ShuffleArray<T>(T[] array, int iterations) {
        ShuffleArray(array, iterations, (int max) => UnityEngine.Random.Range(0, max));
    }
    public static void ShuffleArray<T>(T[] array, int iterations, System.Random random) {
        ShuffleArray(array, iterations, random.Next);
    }
    private static void ShuffleArray<T>(T[] array, int iterations, Func<int, int> getIndex) {
        for (int i = 0; i < iterations; i++) {
            int a = getIndex(array.Length), b = getIndex(array.Length);
            (array[a], array[b]) = (array[b], array[a]);
        }
    }

    /// <summary>
    /// Evenly spaced positions from start to end, both included; a single position is the midpoint.
    /// </summary>
    public static List<Vector3> GetPositionListAlongAxis(Vector3 start, Vector3 end, int amount) {
        List<Vector3> positionList = new List<Vector3>();
        for (int i = 0; i < amount; i++) {
            positionList.Add(Vector3.Lerp(start, end, amount == 1 ? .5f : i / (amount - 1f)));
        }
        return positionList;
    }

    private static readonly string[] names = { "Alex", "Sam", "Chris", "Jamie", "Taylor", "Jordan", "Morgan", "Casey", "Riley", "Robin", "Charlie", "Dana" };
    private static readonly string[] namesNinja = { "Hiro", "Kenji", "Akira", "Yuki", "Ren", "Sora", "Kaito", "Haru", "Daichi", "Emi", "Aiko", "Takeshi" };

    public static string GetRandomName() {
        return GetRandomItemFromArray(names);
    }
    public static string GetRandomNameNinja() {
        return GetRandomItemFromArray(namesNinja);
    }

    public static string GetIdStringLong() {
        const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
        return new string(Enumerable.Range(0, 16).Select(i => chars[UnityEngine.Random.Range(0, chars.Length)]).ToArray());
    }

    private static readonly string[] monthNames = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

    /// <summary>
    /// Month 0 is January.
    /// </summary>
    public static string GetMonthName(int month) {
        return monthNames[month];
    }
    public static string GetMonthNameShort(int month) {
        return monthNames[month].Substring(0, 3);
    }

    // Debug drawing

    public static void PrintMap(object map) {
        Debug.Log(map);
    }

    public static void DebugDrawRectangle(Vector3 lowerLeft, Vector3 upperRight, Color color, float duration) {
        Vector3 upperLeft = new Vector3(lowerLeft.x, upperRight.y), lowerRight = new Vector3(upperRight.x, lowerLeft.y);
        Debug.DrawLine(lowerLeft, upperLeft, color, duration);
        Debug.DrawLine(upperLeft, upperRight, color, duration);
        Debug.DrawLine(upperRight, lowerRight, color, duration);
        Debug.DrawLine(lowerRight, lowerLeft, color, duration);
    }

    /// <summary>
    /// Draws lines through the points, scaled by size and moved by offset.
    /// </summary>
    public static void DebugDrawLines(Vector3 offset, Color color, float size, float duration, Vector3[] points) {
        for (int i = 0; i < points.Length - 1; i++) {
            Debug.DrawLine(offset + points[i] * size, offset + points[i + 1] * size, color, duration);
        }
    }

    // Each glyph is a list of strokes between points of a 3x3 grid, numbered x + 3 * y from the
    // lower left.
    private static readonly Dictionary<char, string> glyphs = (
        "a06688235 b066775535110 c866002 d0667755110 e86600234 f866034 g8660022554 h062835 i176802 j822110 k063832 " +
        "l6002 m06644882 n066228 o06688220 p06688553 q0668822042 r0668855332 s8663355220 t6871 u600228 v6118 " +
        "w60044228 x0862 y648441 z688002 .01 :0147 00668822026 11702 26885533002 368822035 4633582 58663355220 " +
        "68660022553 76882 80668822035 93668822035 -35 +3517"
    ).Split(' ').ToDictionary(glyph => glyph[0], glyph => glyph.Substring(1));

    /// <summary>
    /// Draws lower-case text with debug lines, each character size wide.
    /// </summary>
    public static void DebugDrawText(string text, Vector3 position, Color color, float size, float duration = 0f) {
        Vector3 GetPoint(char point, Vector3 origin) => origin + new Vector3((point - '0') % 3, (point - '0') / 3) * (size / 2f);
        text = text.ToLower();
        for (int i = 0; i < text.Length; i++) {
            if (!glyphs.TryGetValue(text[i], out string strokes)) continue;
            Vector3 origin = position + new Vector3(i * size * 1.5f, 0);
            for (int j = 0; j + 1 < strokes.Length; j += 2) {
                Debug.DrawLine(GetPoint(strokes[j], origin), GetPoint(strokes[j + 1], origin), color, duration);
            }
        }
    }
}
