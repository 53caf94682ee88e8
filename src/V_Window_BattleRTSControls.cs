/*
 * Provides drag-box unit selection and right-click move orders as a singleton window. Pressing the
 * left button records a world start point and shows a tinted square, which is placed at the box's
 * lower-left corner and scaled to its size on each frame of the drag. Release computes the box
 * corners, asks V_Object for the objects inside, and replaces the previous selection markers with
 * a tinted circle under each selected unit. Right click sends the clicked world position to every
 * selected object that has hold-position logic. Input is read only while the window is active and
 * the cursor visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using Sound;

public class V_Window_BattleRTSControls : MonoBehaviour {

    private const string windowTypeName = "V_Window_BattleRTSControls";
    private static V_Window_BattleRTSControls instance;

    private bool dragging;
    private Vector3 startDragPos;
    /// <summary>
    /// The current selection; it is replaced on every left release and read by right clicks.
    /// </summary>
    private List<V_Object> selectedObjectList;
    /// <summary>
    /// Marker objects created for the current selection; they are destroyed at the start of the
    /// next release.
    /// </summary>
    private List<GameObject> selectedObjectGameObjectList;
    private Transform selectionArea;
    /// <summary>
    /// Has to be assigned on the prefab, because Setup, run from Awake, instantiates it.
    /// </summary>
    public Transform pfSquare_LowerLeftCorner;

    private static void Init() {
        if (instance == null) {
            Type newClass = Type.GetType(V_Window_BattleRTSControls.windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_BattleRTSControls"), UICanvas.uiContainer).transform;
            newClass.GetMethod("Setup").Invoke(
                        windowTransform.GetComponent(newClass), // target
                        null  // parameters
                    );
        }
    }
    public static V_Window_BattleRTSControls GetInstance() { Init(); return instance; }
    void Awake() {
        Setup();
    }
    public void Setup() {
        instance = this;
        gameObject.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        dragging = false;
        selectedObjectList = new List<V_Object>();
        selectedObjectGameObjectList = new List<GameObject>();

        // The square is created without a parent. Update assigns its world position and scale
        // directly from the drag corners, so its sprite has to extend up and right from its
        // origin.
        selectionArea = Instantiate(pfSquare_LowerLeftCorner);
        SpriteRenderer sr = selectionArea.Find("Sprite").GetComponent<SpriteRenderer>();
        sr.color = MyUtils.GetColorFromString_Alpha("FFCE0066");
        selectionArea.gameObject.SetActive(false);

        Hide_Instance();
    }
    void OnChangeInput() {

    }
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }
    public void Show_Instance() {
        gameObject.SetActive(true);
    }
    void Update() {
        // While the cursor is hidden, no press, drag or right click is processed.
        if (Cursor.visible) {
            if (Input.GetMouseButtonDown(0)) {
                dragging = true;
                startDragPos = MyUtils.GetWorldPositionFromUI_Perspective();

                selectionArea.gameObject.SetActive(true);
            }
            if (Input.GetMouseButtonUp(0)) {
                dragging = false;
                selectionArea.gameObject.SetActive(false);

                Vector3 endDragPos = MyUtils.GetWorldPositionFromUI_Perspective();
                // Takes the per-axis minimum for the lower-left corner and the maximum for the
                // upper-right. For example, a start of (5, 2) and an end of (1, 4) give (1, 2) and
                // (5, 4); z is left at 0.
                Vector3 lowerLeftCorner = new Vector3(
                        startDragPos.x < endDragPos.x ? startDragPos.x : endDragPos.x,
                        startDragPos.y < endDragPos.y ? startDragPos.y : endDragPos.y);

                Vector3 upperRightCorner = new Vector3(
                        startDragPos.x > endDragPos.x ? startDragPos.x : endDragPos.x,
                        startDragPos.y > endDragPos.y ? startDragPos.y : endDragPos.y);
                // unit selection callback
                {
                    // Old markers go first, so a click with no drag still clears them and selects
                    // whatever lies in a zero-size box.
                    foreach (GameObject go in selectedObjectGameObjectList) {
                        Destroy(go);
                    }
                    selectedObjectList = V_Object.GetListInsideRectArea(lowerLeftCorner, upperRightCorner);
                    selectedObjectGameObjectList.Clear();
                    foreach (V_Object item in selectedObjectList) {
                        Transform unitTransform = item.GetLogic<V_IObjectTransform>().GetTransform();
                        GameObject s_RouteVisual = new GameObject("Selected", typeof(SpriteRenderer));
                        selectedObjectGameObjectList.Add(s_RouteVisual);
                        // Each selected unit needs a child named Shadow, whose position and scale
                        // the marker copies.
                        Transform unitShadow = unitTransform.Find("Shadow");
                        // Parenting to the unit makes the marker follow it.
                        s_RouteVisual.transform.parent = unitTransform;
                        s_RouteVisual.transform.localPosition = unitShadow.localPosition;
                        // The marker gets a quarter of the shadow's x scale and a sixth of its y
                        // scale. For example, a shadow scale of (6, 6) gives (1.5, 1, 1).
                        s_RouteVisual.transform.localScale = new Vector3(unitShadow.localScale.x / 6 * 1.5f, unitShadow.localScale.y / 6, 1);
                        SpriteRenderer sr = s_RouteVisual.GetComponent<SpriteRenderer>();
                        sr.sprite = SpriteHolder.instance.s_RouteVisual_Circle;
                        sr.color = MyUtils.GetColorFromString_Alpha("FFCE00AA");
                    }
                }
            }

            // The live box uses z = 1, unlike the corners computed on release.
            if (dragging) {
                Vector3 endDragPos = MyUtils.GetWorldPositionFromUI_Perspective();
                Vector3 lowerLeftCorner = new Vector3(
                        startDragPos.x < endDragPos.x ? startDragPos.x : endDragPos.x,
                        startDragPos.y < endDragPos.y ? startDragPos.y : endDragPos.y,
                        1);
                Vector3 upperRightCorner = new Vector3(
                        startDragPos.x > endDragPos.x ? startDragPos.x : endDragPos.x,
                        startDragPos.y > endDragPos.y ? startDragPos.y : endDragPos.y,
                        1);

                selectionArea.position = lowerLeftCorner;
                float sizeX = upperRightCorner.x - lowerLeftCorner.x;
                float sizeY = upperRightCorner.y - lowerLeftCorner.y;
                // A drag from (1, 2) to (4, 7) scales the square to (3, 5, 1).
                selectionArea.localScale = new Vector3(sizeX, sizeY, 1);
            }

            // Orders go to the selection from the last release. The null check skips objects whose
            // GetLogic returns no hold-position logic.
            if (Input.GetMouseButtonDown(1)) {
                Vector3 rightClickPos = MyUtils.GetWorldPositionFromUI_Perspective();
                foreach (var item in selectedObjectList) {
                    V_ObjectLogic_HoldPosition objectLogic_HoldPosition = item.GetLogic<V_ObjectLogic_HoldPosition>();
                    if (objectLogic_HoldPosition != null) {
                        // Selected an unit that can move to a position
                        objectLogic_HoldPosition.SetHoldPosition(rightClickPos);
                    }
                }
            }
        }
    }
    public void Hide_Instance() {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Both static calls create the window through Init if no instance is recorded.
    /// </summary>
    public static void Show() { Init(); instance.Show_Instance(); }
    public static void Hide() { Init(); instance.Hide_Instance(); }
}
