/*
 * Message box shown at the start of a level, kept as a singleton that is created on first use.
 * Show records which message type it carries, opens it with a sound and fills the text from the
 * localized string for that type. The OK button only hides it. Save writes the type and the open
 * flag between ASSISTANT endpoints. Load reopens the box with the saved type only when that flag
 * is true, and CanSave allows saving only while the box is closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

/// <summary>
/// The assistant's message box at the start of a level. The game is not saved while it is open,
/// and a save made with it open shows it again on load.
/// </summary>
public class V_Window_NinjaTycoon_Assistant : MonoBehaviour {

    public enum AssistantType {
        Welcome,
        Level_2,
        Arcade_1,
    }

    private static V_Window_NinjaTycoon_Assistant instance;

    /// <summary>
    /// Kept so that Save can record which message is open and Load can show it again.
    /// </summary>
    private AssistantType assistantType;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Assistant)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Localization.SetText(transform, "okBtn", Localization.GetString(Localization.Key.Ok).ToUpper());
        transform.Find("okBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;
        Hide_Instance();
    }

    private void Show_Instance(AssistantType assistantType) {
        this.assistantType = assistantType;
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);
        transform.Find("text").GetComponent<Text>().text = GetMessage(assistantType);
    }

    private static string GetMessage(AssistantType assistantType) {
        switch (assistantType) {
        // Default falls through to Welcome, so any value outside the three named types shows the
        // welcome text.
        default:
        case AssistantType.Welcome: return Localization.GetString(Localization.Key.Assistant_Welcome);
        case AssistantType.Level_2: return Localization.GetString(Localization.Key.Assistant_Level_2);
        case AssistantType.Arcade_1: return Localization.GetString(Localization.Key.Assistant_Arcade_1);
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    private bool IsVisible() => gameObject.activeSelf;

    public static void Show(AssistantType assistantType) {
        Init();
        instance.Show_Instance(assistantType);
    }

    public static bool CanSave() {
        // True when the window was never created or is hidden. Only an open box blocks saving.
        return instance == null || !instance.IsVisible();
    }

    public static string Save() {
        // Init makes sure an instance exists, so Save works even if the box was never shown. A
        // fresh instance is hidden, so it saves with the visible flag false.
        Init();
        return MyUtils.SaveStringWithEndpoints(new string[] {
            MyUtils.SaveEnumAsStringInt(instance.assistantType),
            MyUtils.Save_Bool(instance.IsVisible()),
        }, "ASSISTANT");
    }

    public static void Load(string save) {
        string[] content = MyUtils.LoadStringWithEndpoints(save, "ASSISTANT");
        // With fewer than two fields nothing is shown. With a false flag the box also stays as it
        // is.
        if (content.Length < 2) return;
        if (MyUtils.Load_Bool(content[1])) {
            Show(MyUtils.GetEnumFromStringInt<AssistantType>(content[0]));
        }
    }
}
