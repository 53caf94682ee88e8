/*
 * Shows a time-control bar with options, pause, normal, fast and superfast buttons, and highlights
 * the button that matches the current time state of NinjaTycoon. It is built once from a prefab by
 * a static Init and starts hidden. Show_Instance subscribes to OnTimeStateChanged, repaints right
 * away, and wires each button's click and tooltip. Clicks only request a new state through
 * NinjaTycoon.SetTimeState, and the highlight changes when the state-changed event calls back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class V_Window_NinjaTycoon_TimeControls : MonoBehaviour {

    /// <summary>
    /// Full class name from reflection, used to resolve the Type and to find the prefab under
    /// "V_Window/pf".
    /// </summary>
    private static readonly string windowTypeName;

    /// <summary>
    /// Set in Setup, and a null value makes Init build the window.
    /// </summary>
    [SerializeField] private static V_Window_NinjaTycoon_TimeControls instance;






    static V_Window_NinjaTycoon_TimeControls()
    {
        windowTypeName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString();
    }

    public static V_Window_NinjaTycoon_TimeControls GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type windowType = Type.GetType(windowTypeName);
            // The prefab is parented to UICanvas.uiContainer, and Setup is then invoked on its
            // component of this type.
            Transform findWindowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            windowType.GetMethod("Setup").Invoke(findWindowTransform.GetComponent(windowType), null);
        }
    }

    private void Awake()
    {
        this.Setup();
    }

    public void Setup() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Action _ActionUpdateLanguage = new Action(() =>
        {
        });
        _ActionUpdateLanguage();
        Localization.onChangeLanguage += _ActionUpdateLanguage;


        // The bar starts hidden until Show is called.
        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    private void Start()
    {
        InputHandler.onChangeInput += this.OnChangeInput;
        this.OnChangeInput();
    }


    public void Show_Instance()
    {
        gameObject.SetActive(true);

        // Removing before adding keeps one subscription, even if Show runs more than once.
        NinjaTycoon.OnTimeStateChanged -= NinjaTycoon_OnTimeStateChanged;
        NinjaTycoon.OnTimeStateChanged += NinjaTycoon_OnTimeStateChanged;
        // Paints the highlight for the current state at once instead of waiting for the next
        // change.
        NinjaTycoon_OnTimeStateChanged(null, EventArgs.Empty);

        Transform btn;

        btn = transform.Find("options");
        btn.GetComponent<Button_UI>().ClickFunc = () =>
        {
            V_GameHandlerLogic_NinjaTycoon.ShowMenu();
        };

        btn = transform.Find("paused");
        btn.GetComponent<Button_UI>().ClickFunc = () =>
        {
            // Clicks only ask for a state, and the icons recolor when OnTimeStateChanged fires.
            NinjaTycoon.SetTimeState(NinjaTycoon.TimeState.Paused, true);
        };

        btn = transform.Find("normal");
        btn.GetComponent<Button_UI>().ClickFunc = () =>
        {
            NinjaTycoon.SetTimeState(NinjaTycoon.TimeState.Normal, true);
        };

        btn = transform.Find("fast");
        btn.GetComponent<Button_UI>().ClickFunc = () =>
        {
            NinjaTycoon.SetTimeState(NinjaTycoon.TimeState.Fast, true);
        };

        btn = transform.Find("superfast");
        btn.GetComponent<Button_UI>().ClickFunc = () =>
        {
            NinjaTycoon.SetTimeState(NinjaTycoon.TimeState.SuperFast, true);
        };

        btn = transform.Find("options");
        // The text is passed as a function, so Localization looks it up each time Tooltip_UI calls
        // it and it follows the current language.
        Tooltip_UI.AddTip(btn, () => {
            return Localization.GetString(Localization.Key.Menu_Options);
        });
        btn = transform.Find("paused");
        Tooltip_UI.AddTip(btn, () => {
            return Localization.GetString(Localization.Key.Pause);
        });
        btn = transform.Find("normal");
        Tooltip_UI.AddTip(btn, () => {
            return Localization.GetString(Localization.Key.Normal);
        });
        btn = transform.Find("fast");
        Tooltip_UI.AddTip(btn, () => {
            return Localization.GetString(Localization.Key.Fast);
        });
        btn = transform.Find("superfast");
        Tooltip_UI.AddTip(btn, () => {
            return Localization.GetString(Localization.Key.Superfast);
        });
    }

    private void NinjaTycoon_OnTimeStateChanged(object sender, EventArgs e) {
        // Fixed hex colors: the lighter one marks the active speed and the darker one marks the
        // rest.
        Color selectedColor = MyUtils.GetColorFromString("C7B5A8FF");
        Color unSelectedColor = MyUtils.GetColorFromString("9A7050FF");

        transform.Find("paused").Find("icon").GetComponent<Image>().color = NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Paused ? selectedColor : unSelectedColor;
        // Raid states light the same button as their plain speed, for example Raid_Normal
        // highlights "normal", while pause has no raid variant.
        transform.Find("normal").Find("icon").GetComponent<Image>().color = NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Normal || NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Raid_Normal ? selectedColor : unSelectedColor;
        // Recolors every direct child named "icon", so a button holding several icon images has
        // them all change together.
        foreach (Transform t in transform.Find("fast"))
        {
            if (t.name == "icon")
            t.GetComponent<Image>().color = NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Fast || NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Raid_Fast ? selectedColor : unSelectedColor;
        }
        foreach (Transform t in transform.Find("superfast"))
        {
            if (t.name == "icon")
            t.GetComponent<Image>().color = NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.SuperFast || NinjaTycoon.GetTimeState() == NinjaTycoon.TimeState.Raid_SuperFast ? selectedColor : unSelectedColor;
        }
    }



    public void Hide_Instance()
    {
        // Only deactivates the bar and leaves the event subscription in place.
        gameObject.SetActive(false);
    }

    // The next level's scene replaces this window, and the static event outlives it.
    private void OnDestroy() {
        NinjaTycoon.OnTimeStateChanged -= NinjaTycoon_OnTimeStateChanged;
    }




    /// <summary>
    /// Init makes sure the window exists before it is shown or hidden.
    /// </summary>
    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}
