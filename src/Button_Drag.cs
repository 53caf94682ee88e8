/*
 * Makes a UI element a drag handle that moves a target RectTransform, by default its parent's,
 * with the pointer. Init(Func<Canvas>) must run before any instance's Awake so a canvas can be
 * found when none is assigned. The parameterless Init rebuilds the static start-drag event
 * wrapper. OnBeginDrag records the pointer's screen offset from the target, OnDrag turns the
 * pointer back into canvas units, and LateUpdate writes that position while a drag is active.
 */
using System;
using static MyUtils;
using UnityEngine;
using UnityEngine.EventSystems;

public class Button_Drag :  MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Gives the canvas used for scaleFactor when myCanvas is not set in the inspector.
    /// </summary>
    private static System.Func<Canvas> GetUICanvas;
    /// <summary>
    /// Lets other code add and remove OnStartDragging handlers; it stays null until the
    /// parameterless Init runs.
    /// </summary>
    public static EventHandlerClass.SubUnsubHandler OnStartDragging_SubUnsub;

    public System.Action MouseDownOnceFunc;
    public System.Action AfterDragFunc;
    public RectTransform dragger;

    private Vector2 offset;
    private Vector2 dragPos;
    public Canvas myCanvas;

    private bool dragging;


    private static bool IsInit() {
        return Button_Drag.GetUICanvas != null;
    }

    public static void Init(System.Func<Canvas> GetUICanvas) {
        Button_Drag.GetUICanvas = GetUICanvas;
    }

public static event EventHandler OnStartDragging;

    private static void InitSubUnsub_Static() {
        OnStartDragging_SubUnsub = new EventHandlerClass.SubUnsubHandler(
            sub: (h) => { OnStartDragging += h; },
            unsub: (h) => { OnStartDragging -= h; }
        );
    }

    public static void CleanUp() {
        OnStartDragging_SubUnsub = null;
        OnStartDragging = null;
    }
    /// <summary>
    /// CleanUp runs first, so calling Init again drops every existing OnStartDragging subscriber.
    /// </summary>
    public static void Init() {
        Button_Drag.CleanUp();
        Button_Drag.InitSubUnsub_Static();
    }

    private void Awake() {
        if (!Button_Drag.IsInit()) {
            Debug.LogError("Button_Drag Not Initialized!");
        }
        if (myCanvas == null) {
            myCanvas = Button_Drag.GetUICanvas();
        }
        if (dragger == null) dragger = transform.parent.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData) {
        // Moves the parent to the end of its sibling list, which Unity UI draws on top of the
        // other siblings.
        transform.parent.SetAsLastSibling();
        if (MouseDownOnceFunc != null) MouseDownOnceFunc();
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;

        // Starting from the current position means a LateUpdate before the first OnDrag leaves the
        // target where it was.
        dragPos = dragger.anchoredPosition;
        // The offset is in screen pixels. Example: pointer (500,300), anchoredPosition (200,100)
        // and scaleFactor 2 give offset (500,300) - (400,200) = (100,100).
        offset = eventData.position - dragger.anchoredPosition * myCanvas.scaleFactor;

        if (OnStartDragging != null) OnStartDragging(this, EventArgs.Empty);
    }



    public void OnEndDrag(PointerEventData eventData) {
        dragging = false;

        if (AfterDragFunc != null) AfterDragFunc();
    }

    public void OnDrag(PointerEventData eventData) {
        // Continuing the example, a pointer at (600,340) gives ((600,340) - (100,100)) / 2 =
        // (250,120), so the target moves 50,20 canvas units for 100,40 pixels.
        dragPos = (eventData.position - offset) / myCanvas.scaleFactor;
    }

    public void OnPointerEnter(PointerEventData eventData) {

    }

    public void OnPointerExit(PointerEventData eventData) {

    }

    /// <summary>
    /// The target is written once per frame from the latest dragPos, and only while dragging, so
    /// other code can place it at other times.
    /// </summary>
    void LateUpdate() {
        if (dragging) {
            dragger.anchoredPosition = dragPos;
        }
    }

}
