/*
 * Shows a singleton battle-controls panel with localized key labels, input-specific key sprites
 * and a menu button, and toggles the rest of the UI through caller-supplied callbacks. The static
 * Show, Hide and GetInstance calls go through Init, which loads the prefab under the UI container
 * only when no instance is recorded yet. Setup records the instance, wires the language handler
 * and deactivates the panel. Show_Instance stores the hide and show callbacks that Update picks
 * between by isVisible when the hide-UI button is pressed. The KeepAlive pair moves the panel
 * along z instead of deactivating it, and needs an existing instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using Sound;

public class V_Window_BattleControls : MonoBehaviour {

    private const string windowTypeName = "V_Window_BattleControls";
    private static V_Window_BattleControls instance;

    private Action uiHide;
    private Action uiShow;
    private bool isVisible;
    private Action localizeTxt;

    private static void Init() {
        if (instance == null) {
            // The class is resolved from its name string so Setup can be invoked by reflection on
            // the component of that type in the new prefab instance.
            Type newClass = Type.GetType(V_Window_BattleControls.windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_BattleControls"), UICanvas.uiContainer).transform;
            // If the prefab is instantiated active, Awake has already run Setup, so this is a
            // second run.
            newClass.GetMethod("Setup").Invoke(
                        windowTransform.GetComponent(newClass), // target
                        null  // parameters
                    );
        }
    }
    public static V_Window_BattleControls GetInstance() { Init(); return instance; }
    void Awake() {
        Setup();
    }
    public void Setup() {
        instance = this;
        gameObject.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        gameObject.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // Each Setup assigns a new lambda, so the previous one is removed first; otherwise both
        // would stay subscribed. On the first run localizeTxt is null and removing it does
        // nothing.
        Localization.onChangeLanguage -= localizeTxt;
        localizeTxt = () => {
            Tooltip_UI.AddTip(transform.Find("MenuBtn"), Localization.GetString(Localization.Key.Menu));
            Localization.SetText(transform, "K_ZoomIn", Localization.GetString(Localization.Key.ZoomIn));
            Localization.SetText(transform, "K_ZoomOut", Localization.GetString(Localization.Key.ZoomOut));
            Localization.SetText(transform, "K_HideUI", Localization.GetString(Localization.Key.HideUI));
        };
        localizeTxt();
        // Replaces this window's handler on each Setup; OnDestroy removes it.
        Localization.onChangeLanguage += localizeTxt;
        // Clicks do nothing until Show_Instance assigns the showMenu callback.
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = () => {
        };
        Hide_Instance();
    }
    void OnChangeInput() {
        transform.Find("K_ZoomIn").Find("Image").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ZoomIn);
        transform.Find("K_ZoomOut").Find("Image").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ZoomOut);
        transform.Find("K_HideUI").Find("Image").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.HideUI);
    }
    /// <summary>
    /// Setup deactivates the object during Awake, so Start, and with it the first sprite update,
    /// only runs when the panel is first shown.
    /// </summary>
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }
    void OnDestroy() {
        Localization.onChangeLanguage -= localizeTxt;
        InputHandler.onChangeInput -= OnChangeInput;
    }
    public void Show_Instance(Action uiHide, Action uiShow, Action showMenu) {
        gameObject.SetActive(true);
        isVisible = true;
        this.uiHide = uiHide;
        this.uiShow = uiShow;
        transform.Find("MenuBtn").GetComponent<Button_UI>().ClickFunc = showMenu;
    }
    /// <summary>
    /// With Hide_Instance the object is inactive and this stops running; with HideKeepAlive it
    /// stays active, so the key still reaches uiShow.
    /// </summary>
    void Update() {
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.HideUI)) {
            if (isVisible) {
                // Both callbacks are only set by Show_Instance, and the object is inactive before
                // that call, so Update never sees them null.
                uiHide();
            } else {
                uiShow();
            }
        }
    }
    public void Hide_Instance() {
        gameObject.SetActive(false);
        isVisible = false;
    }
    public static void Show(Action uiHide, Action uiShow, Action showMenu) { Init(); instance.Show_Instance(uiHide, uiShow, showMenu); }
    public static void Hide() { Init(); instance.Hide_Instance(); }
    /// <summary>
    /// Calls no Init, so instance must already exist; the panel stays active but is moved to z
    /// 10000.
    /// </summary>
    public static void HideKeepAlive() {
        instance.transform.localPosition = new Vector3(0, 0, 10000);
        instance.isVisible = false;
    }
    public static void ShowKeepAlive() {
        // Restores the zeroed position and the same anchoring and size Setup applies.
        instance.transform.localPosition = Vector3.zero;
        instance.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        instance.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        instance.isVisible = true;
    }
}
