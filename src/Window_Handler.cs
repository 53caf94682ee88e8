using UnityEngine;

/*
 * This class handles the visibility of "all" non-gameplay windows
 * */
public class Window_Handler : MonoBehaviour {

    // Static variables
    public static RectTransform canvasRect;

    // Awake method
    void Awake() {
        // Stored statically so the canvas size helpers can be used from anywhere, but only after
        // this Awake has run.
        canvasRect = GetComponent<RectTransform>();
    }

    // For startup
    void Start() {
        SendToTop(null);
    }

    public static void SendToTop(Transform trans) {
        // A null transform is ignored. Otherwise the transform is moved to the last sibling
        // position, so it is drawn over its siblings.
        if (trans != null) trans.SetAsLastSibling();
    }

    public static float GetCanvasWidth() {
        return canvasRect.rect.width;
    }
    public static float GetCanvasHeight() {
        return canvasRect.rect.height;
    }
}
