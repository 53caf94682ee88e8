/*
 * Shows a raid banner with a title and a horizontal bar, driven by raid events and the game's time
 * tick. A single instance is created on demand from a prefab. Start wires the raid events and
 * hides the window, then reopens it at once if a raid is already incoming. A private state records
 * which phase is shown: only the incoming phase has its bar rescaled on each tick, while the raid
 * phase keeps the bar at full width until the end event hides the window and returns to idle.
 */
using CodeMonkey.Utils;
using static NinjaTycoon;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_Raid : MonoBehaviour {
    private static readonly string windowTypeName = typeof(V_Window_NinjaTycoon_Raid).ToString();

    private enum State {
        Idle,
        IncomingRaid,
        Raid,
    }

    private static V_Window_NinjaTycoon_Raid instance;

    private Transform bar;
    private Text titleText;

    private State state;

    public static V_Window_NinjaTycoon_Raid GetInstance() {
        Init();
        return instance;
    }

    /// <summary>
    /// Runs only while no instance exists: it instantiates the prefab loaded from "V_Window/pf"
    /// plus this type's name under the UI container, then calls Setup through reflection, so the
    /// static instance is set before GetInstance, Show or Hide use it.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action localizationChangeFunc = delegate () {
            
        };
        localizationChangeFunc.Invoke();
        Localization.onChangeLanguage += localizationChangeFunc;

        titleText = transform.Find("titleText").GetComponent<Text>();
        bar = transform.Find("Bar").Find("BarIn");

        state = State.Idle;
    }

    void OnChangeInput() {
        
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();

        Raid.OnIncomingRaidTrigger += delegate (object sender, EventArgs e) {
            ShowIncomingRaid();
        };

        Raid.OnRaidStart += delegate (object sender, EventArgs e) {
            titleText.text = Localization.GetString(Localization.Key.Raid).ToUpper();
            bar.localScale = new Vector3(1, 1, 1);
            state = State.Raid;
        };

        Raid.OnRaidEnd += delegate (object sender, EventArgs e) {
            Hide_Instance();
            state = State.Idle;
        };

        TimeTickSystem.OnTimeTick += OnTimeTick;

        Hide_Instance();

        // Covers a raid that became incoming before these handlers were attached, since the
        // trigger event would not reach this window then.
        if (Raid.IsRaidIncoming()) {
            ShowIncomingRaid();
        }
    }

    private void ShowIncomingRaid() {
        Show_Instance();
        titleText.text = Localization.GetString(Localization.Key.IncomingRaid).ToUpper();
        // The ratio drives only the x scale: a ratio of 0.25 leaves the bar a quarter of its full
        // width, with its height unchanged.
        bar.localScale = new Vector3(Raid.GetIncomingRaidTimeRatio(), 1, 1);
        state = State.IncomingRaid;
    }

    public void Show_Instance() {
        gameObject.SetActive(true);
    }

    private void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
        // Hidden windows skip the update; ShowIncomingRaid sets the bar afresh when the window
        // reappears.
        if (!gameObject.activeSelf) {
            return;
        }
        switch (state) {
            case State.IncomingRaid:
                bar.localScale = new Vector3(Raid.GetIncomingRaidTimeRatio(), 1, 1);
                break;
        }

    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}
