/*
 * Turns mouse input into world-space callbacks while a full-screen UI window is shown. The static
 * Show and Hide create a single instance on demand from a prefab through Init, and Setup stores it
 * and starts it hidden. Each frame, Update reports left presses, right presses and left-drag
 * releases. During a left drag it also stretches a translucent selection rectangle. Input is
 * ignored while the cursor is hidden or UICanvas reports the pointer over a UI object.
 */
using static MyUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class V_TestWindow_MouseControls : MonoBehaviour {

    private const string windowTypeName = "V_TestWindow_MouseControls";

    private static V_TestWindow_MouseControls instance;

    private bool dragging;
    private Vector3 startDragPos;

    private List<V_Object> selectedObjectList;
    private List<GameObject> selectedObjectGameObjectList;
    private Transform selectionArea;

    public Transform pfSquare_LowerLeftCorner;



    private System.Func<Vector3> GetWorldPositionFromUIFunc;
    private System.Action<Vector3> OnLeftClick;
    private System.Action<Vector3> OnRightClick;
    private System.Action<Vector3> OnDragStart;
    private System.Action<Vector3, Vector3> OnDragEnd;

    public V_TestWindow_MouseControls() { }

    public static V_TestWindow_MouseControls GetInstance() {
        Init();
        return instance;
    }

    /// <summary>
    /// The prefab is instantiated under the UI container only when no instance exists; Setup is
    /// then invoked by reflection on the component whose type is named by windowTypeName, and Setup
    /// assigns the static instance.
    /// </summary>
    private static void Init() {
        if(instance == null) {
            System.Type graphWindow = System.Type.GetType(windowTypeName);
            Transform t = Transform.Instantiate(Resource_Loader.Load<GameObject>("V_Window/" + "pfV_TestWindow_MouseControls"), UICanvas.uiContainer).transform;
            graphWindow.GetMethod("Setup").Invoke(t.GetComponent(graphWindow), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;

        // A zero anchored position and size delta make the window exactly fill its anchor
        // rectangle.
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);

        dragging = false;
        selectedObjectList = new List<V_Object>();
        selectedObjectGameObjectList = new List<GameObject>();
        // The selection rectangle is a separate scene object; Update places it at the lower-left
        // drag corner and scales it by the drag width and height.
        selectionArea = Instantiate(pfSquare_LowerLeftCorner);
        SpriteRenderer selectionAreaSprite = selectionArea.Find("Sprite").GetComponent<SpriteRenderer>();
        selectionAreaSprite.color = MyUtils.GetColorFromString_Alpha("FFCE0066");
        selectionArea.gameObject.SetActive(false);

        // This is the default world-position source until Show_Instance replaces it.
        GetWorldPositionFromUIFunc = MyUtils.GetWorldPositionFromUI;

        Hide_Instance();
    }


    void OnChangeInput() {
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance(System.Func<Vector3> GetWorldPositionFromUIFunc, System.Action<Vector3> OnLeftClick, System.Action<Vector3> OnRightClick, System.Action<Vector3> OnDragStart, System.Action<Vector3, Vector3> OnDragEnd) {
        gameObject.SetActive(true);
        this.GetWorldPositionFromUIFunc = GetWorldPositionFromUIFunc;
        this.OnLeftClick = OnLeftClick;
        this.OnRightClick = OnRightClick;
        this.OnDragStart = OnDragStart;
        this.OnDragEnd = OnDragEnd;
    }


    void Update() {

        if(Cursor.visible && !UICanvas.IsPointerOverGameObject()) {
            // Started Dragging
            if(Input.GetMouseButtonDown(0)) {
                dragging = true;
                startDragPos = GetWorldPositionFromUIFunc();
                selectionArea.gameObject.SetActive(true);

                // A left press reports a click and a drag start at the same point. A release
                // always reports OnDragEnd, so a plain click also yields a drag end with equal
                // corners.
                if(OnLeftClick != null) OnLeftClick(GetWorldPositionFromUIFunc());
                if(OnDragStart != null) OnDragStart(startDragPos);
            }
            // Stopped Dragging
            if(Input.GetMouseButtonUp(0)) {
                dragging = false;
                selectionArea.gameObject.SetActive(false);

                Vector3 endDragPos = GetWorldPositionFromUIFunc();

                // Corners are normalized per axis, so callers get the minimum and maximum whatever
                // the drag direction: start (5, 2) and end (1, 4) give lower-left (1, 2) and
                // upper-right (5, 4).
                Vector3 lowerLeft = new Vector3(startDragPos.x < endDragPos.x ? startDragPos.x : endDragPos.x, startDragPos.y < endDragPos.y ? startDragPos.y : endDragPos.y);
                Vector3 upperRight = new Vector3(startDragPos.x > endDragPos.x ? startDragPos.x : endDragPos.x, startDragPos.y > endDragPos.y ? startDragPos.y : endDragPos.y);


                if(OnDragEnd != null) OnDragEnd(lowerLeft, upperRight);
            }


            // Currently dragging
            if(dragging) {
                Vector3 curPos = GetWorldPositionFromUIFunc();
                // Unlike the release corners, these use z = 1, so the rectangle follows the cursor
                // at depth 1.
                Vector3 lowerLeft = new Vector3(startDragPos.x < curPos.x ? startDragPos.x : curPos.x, startDragPos.y < curPos.y ? startDragPos.y : curPos.y, 1);
                Vector3 upperRight = new Vector3(startDragPos.x > curPos.x ? startDragPos.x : curPos.x, startDragPos.y > curPos.y ? startDragPos.y : curPos.y, 1);

                selectionArea.position = lowerLeft;
                float width = upperRight.x - lowerLeft.x;
                float heigth = upperRight.y - lowerLeft.y;
                selectionArea.localScale = new Vector3(width, heigth, 1);
            }


            // Move to position context
            if(Input.GetMouseButtonDown(1)) {
                if(OnRightClick != null) OnRightClick(GetWorldPositionFromUIFunc());
            }
        }



    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
        // Resetting dragging keeps a later Show from resuming a stale drag.
        dragging = false;
    }


    /// <summary>
    /// The drag callbacks are optional; Update skips any callback that is null.
    /// </summary>
    public static void Show(System.Func<Vector3> GetWorldPositionFromUIFunc, System.Action<Vector3> OnLeftClick, System.Action<Vector3> OnRightClick, System.Action<Vector3> OnDragStart = null, System.Action<Vector3, Vector3> OnDragEnd = null) {
        Init();
        instance.Show_Instance(GetWorldPositionFromUIFunc, OnLeftClick, OnRightClick, OnDragStart, OnDragEnd);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}
