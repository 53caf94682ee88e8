using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The loaded scene's UI canvas: the object named "UICanvas", else the first Canvas found. It is
/// looked up again after a scene load destroys it.
/// </summary>
public static class UICanvas {

    private static Canvas canvas;

    public static Transform uiContainer => GetUICanvas().transform;
    public static Camera uiCamera => GetUICamera();

    public static Canvas GetUICanvas() {
        if (canvas == null) {
            GameObject uiCanvasGameObject = GameObject.Find("UICanvas");
            canvas = uiCanvasGameObject != null ? uiCanvasGameObject.GetComponent<Canvas>() : Object.FindObjectOfType<Canvas>();
        }
        return canvas;
    }

    /// <summary>
    /// A canvas drawn over the screen has no camera of its own, so the main camera stands in.
    /// </summary>
    public static Camera GetUICamera() {
        Camera camera = GetUICanvas().worldCamera;
        return camera != null ? camera : Camera.main;
    }

    public static void Center(Transform transform) {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public static void CenterOnMouse(Transform transform) {
        Vector2 fromScreenCenter = (Vector2)Input.mousePosition - new Vector2(Screen.width, Screen.height) * .5f;
        transform.GetComponent<RectTransform>().anchoredPosition = fromScreenCenter / GetUICanvas().scaleFactor;
    }

    public static bool IsPointerOverGameObject() {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    public static float GetScreenRatio() {
        return (float)Screen.width / Screen.height;
    }
}
