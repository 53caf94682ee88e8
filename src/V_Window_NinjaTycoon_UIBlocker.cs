/*
 * Shows a canvas-wide overlay made of four panels, left, right, upper and lower, sized so that
 * they leave a rectangular gap at a given spot. The static Show and Hide calls create the single
 * instance from its prefab on first use, in the same way as the other windows. Setup caches the
 * four child panels and hides the overlay, and Show_Instance resizes the panels for each new gap.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static MyUtils;

public class V_Window_NinjaTycoon_UIBlocker : MonoBehaviour {

    private static readonly string windowTypeName = MethodInfo.GetCurrentMethod().DeclaringType.ToString();
    private static V_Window_NinjaTycoon_UIBlocker instance;

    /// <summary>
    /// The four panels, cached by Setup; Show_Instance relies on Setup having run first.
    /// </summary>
    RectTransform blockerL;
    RectTransform blockerR;
    RectTransform blockerU;
    RectTransform blockerD;

    public V_Window_NinjaTycoon_UIBlocker() { }
    public static V_Window_NinjaTycoon_UIBlocker GetInstance() { Init(); return instance; }

    static void Init() {
        if (instance == null) {
            Type windowType = Type.GetType( windowTypeName );
            Transform windowTransform = Instantiate( Resource_Loader.Load<GameObject>( "V_Window/pf" + windowTypeName ), UICanvas.uiContainer ).transform;
            windowType.GetMethod( "Setup" ).Invoke( windowTransform.GetComponent( windowType ), null );
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action localizationChangeText = delegate () {
        };
        localizationChangeText();
        Localization.onChangeLanguage += localizationChangeText;

        
        
        
        blockerL = transform.Find("blockerL").GetComponent<RectTransform>();
        blockerR = transform.Find("blockerR").GetComponent<RectTransform>();
        blockerU = transform.Find("blockerU").GetComponent<RectTransform>();
        blockerD = transform.Find("blockerD").GetComponent<RectTransform>();

        Hide_Instance();
    }

    void OnChangeInput() {
        
    }

    void Start() {
        InputHandler.onChangeInput += new DelVoid( OnChangeInput );
        OnChangeInput();
    }

    /// <summary>
    /// holePosition is measured from the canvas centre with y pointing up, and holeSize is a half
    /// extent. The left panel reaches the gap's left edge at x minus width, and the upper panel
    /// reaches its top edge at y plus height.
    /// </summary>
    public void Show_Instance(Vector2 holePosition, Vector2 holeSize) {

        gameObject.SetActive( true );

        // For example, with a canvas 800 wide, hole x 100 and width 50, this gives the left panel
        // 400 + 100 - 50 = 450 and the right one 400 - 100 - 50 = 250.
        blockerL.sizeDelta = new Vector2( (GetScreenWidth() / 2f) + holePosition.x - holeSize.x, 0 );
        blockerR.sizeDelta = new Vector2( (GetScreenWidth() / 2f) - holePosition.x - holeSize.x, 0 );
        // The upper and lower panels span what the side panels leave; in the example above that is
        // 800 - 450 - 250 = 100, twice holeSize.x. On a canvas 600 high with hole y 0 and half
        // height 40, each is 300 - 40 = 260 high.
        blockerU.sizeDelta = new Vector2( GetScreenWidth() - blockerL.sizeDelta.x - blockerR.sizeDelta.x, (GetScreenHeight() / 2f) - holePosition.y - holeSize.y );
        blockerD.sizeDelta = new Vector2( GetScreenWidth() - blockerL.sizeDelta.x - blockerR.sizeDelta.x, (GetScreenHeight() / 2f) + holePosition.y - holeSize.y );

    }

    /// <summary>
    /// Both sizes come from the canvas rect, so every value in Show_Instance is in canvas units
    /// rather than screen pixels.
    /// </summary>
    float GetScreenWidth() {
        return Window_Handler.canvasRect.rect.width;
    }
    float GetScreenHeight() {
        return Window_Handler.canvasRect.rect.height;
    }

    public void Hide_Instance() {
        gameObject.SetActive( false );
    }


    /*
     * Static functions
     * */
    public static void Show( Vector2 holePosition, Vector2 holeSize ) {
        Init();
        instance.Show_Instance( holePosition, holeSize );
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}
