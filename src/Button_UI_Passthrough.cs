/*
 * Detects hover by testing the mouse against the element's rect every frame, not through UI
 * raycasts, so it still works when other UI blocks events. It fires MouseOverOnceFunc and
 * MouseOutOnceFunc only when the state changes. Init(Func<Camera>) must run before Awake.
 * InterceptAction uses reflection to replace a public Action field with a gate: calls are dropped
 * until the test passes, and then the original delegate is put back and run.
 */
using System;
using UnityEngine;
using System.Reflection;

public class Button_UI_Passthrough : MonoBehaviour {
    private static System.Func<Camera> GetUICamera;
    public System.Action MouseOverOnceFunc;
    public System.Action MouseOutOnceFunc;

    private Camera uiCamera;
    private Bounds bounds;
    /// <summary>
    /// Remembers the last result so the callbacks fire on the frame the state changes, not every
    /// frame.
    /// </summary>
    private bool isMouseOver;

    private static bool IsInit() {
        return Button_UI_Passthrough.GetUICamera != null;
    }

    public static void Init(System.Func<Camera> GetUICamera) {
        Button_UI_Passthrough.GetUICamera = GetUICamera;
    }


    private void Awake() {
        if (!Button_UI_Passthrough.IsInit()) {
            Debug.LogError("Button_UI_Passthrough Not Initialized!");
        }
        uiCamera = GetUICamera();
        // The rect is read once here, so later size changes to the RectTransform do not move the
        // hover area.
        bounds = new Bounds(GetComponent<RectTransform>().rect.center, GetComponent<RectTransform>().sizeDelta);
        isMouseOver = false;
    }

    private void Update() {
        Vector3 mousePosition = uiCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 localPos = transform.InverseTransformPoint(mousePosition);
        // The bounds have zero depth, so clearing z makes the containment test use x and y only.
        localPos.z = 0;

        if (bounds.Contains(localPos)) {
            if (!isMouseOver) {
                if (MouseOverOnceFunc != null) MouseOverOnceFunc();
                isMouseOver = true;
            }
        } else {
            if (isMouseOver) {
                if (MouseOutOnceFunc != null) MouseOutOnceFunc();
                isMouseOver = false;
            }
        }
    }

    /// <summary>
    /// Holds the closure that restores the field, so the caller can undo an intercept before the
    /// test ever passes.
    /// </summary>
    public class InterceptActionHandler {
        private Action removeInterceptFunc;
        public InterceptActionHandler(Action removeInterceptFunc) {
            this.removeInterceptFunc = removeInterceptFunc;
        }

        public void RemoveIntercept() {
            removeInterceptFunc();
        }
    }

    public InterceptActionHandler InterceptActionClick(Func<bool> testPassthroughFunc) {
        return InterceptAction("ClickFunc", testPassthroughFunc);
    }

    public InterceptActionHandler InterceptAction(string fieldName, Func<bool> testPassthroughFunc) {

        // Type.GetField with just a name finds a public instance field on the runtime type.
        return InterceptAction(this.GetType().GetField(fieldName), testPassthroughFunc);
    }
    public InterceptActionHandler InterceptAction(FieldInfo fieldInfo, Func<bool> testPassthroughFunc) {
        // This is the delegate held now. RemoveIntercept writes exactly this value back and
        // discards anything assigned to the field in the meantime.
        Action backFunc = fieldInfo.GetValue(this) as Action;
        InterceptActionHandler interceptActionHandler = new InterceptActionHandler(() => {
            fieldInfo.SetValue(this, backFunc);
        });
        // Example: while the test returns false, each call is dropped and the gate stays. On the
        // first true, the field is restored and then the original runs, so later calls go straight
        // to it.
        fieldInfo.SetValue(this, new Action(() => {
            if (testPassthroughFunc()) {
                interceptActionHandler.RemoveIntercept();
                backFunc();
            }
        }));
        return interceptActionHandler;
    }
}
