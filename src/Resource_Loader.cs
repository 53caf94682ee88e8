using UnityEngine;

/// <summary>
/// Loads assets from Resources.
/// </summary>
public static class Resource_Loader {

    public static Object Load(string path) {
        return Resources.Load(path);
    }

    public static T Load<T>(string path) where T : Object {
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// The prefab's transform, or the fallback when the path holds no prefab.
    /// </summary>
    public static Transform Load(string path, Transform fallback) {
        GameObject prefab = Resources.Load<GameObject>(path);
        return prefab != null ? prefab.transform : fallback;
    }
}
