/*
 * Awake registers each setting row in a CursorMenu, with highlight on and off actions and a left
 * click that steps forward. It puts the right click, which steps back, directly on the row's
 * Button_UI. Both go through the same change: step the setting, save Options, redraw every value
 * text. Back runs whatever action the owner passed to SetBackFunc. The static instance serves only
 * IsVisible and is dropped by CleanUp.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's settings window. Clicking a row steps its setting to the next value (right click: the
/// previous one); every change is applied and saved through Options at once.
/// </summary>
public class Window_Options : MonoBehaviour, IMainMenuWindow {

    /// <summary>
    /// The offered resolutions as width and height pairs; a saved resolution not in this table has
    /// index -1.
    /// </summary>
    private static readonly int[,] RESOLUTIONS = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
    // The languages offered by the ChooseLanguage scene.
    private const int LANGUAGE_COUNT = (int)Localization.Language.Korean + 1;

    private static Window_Options instance;

    private CursorMenu cursorMenu;
    private Action backFunc;

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursorMenu = new CursorMenu();
        AddRow("Language", dir => Options.SetLanguage((Localization.Language)Step((int)Localization.activeLanguage, dir, LANGUAGE_COUNT)));
        AddRow("SoundVolume", dir => Options.SoundVolume = StepVolume(Options.SoundVolume, dir));
        AddRow("MusicVolume", dir => Options.MusicVolume = StepVolume(Options.MusicVolume, dir));
        AddRow("AmbientVolume", dir => Options.AmbientVolume = StepVolume(Options.AmbientVolume, dir));
        AddRow("Resolution", dir => {
            // Step turns a missing index into a table entry: from -1, a left click gives 0
            // (1280x720) and a right click gives ((-2 % 4) + 4) % 4 = 2 (1600x900).
            int index = Step(GetResolutionIndex(), dir, RESOLUTIONS.GetLength(0));
            Options.ResolutionWidth = RESOLUTIONS[index, 0];
            Options.ResolutionHeight = RESOLUTIONS[index, 1];
            // Applied at once, keeping the current fullscreen setting.
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
        });
        AddRow("Fullscreen", dir => {
            // Flips whichever button was used, since a two-value setting has no direction.
            Options.Fullscreen = !Options.Fullscreen;
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
        });
        AddRow("LowMemoryMode", dir => {
            Options.LowMemoryMode = !Options.LowMemoryMode;
            SpriteHolder.CompressLowMemory();
        });
        // Back gets only a left click and goes through Click_Back, so it neither saves nor
        // refreshes.
        CursorMenu.Single back = cursorMenu.AddCursorAction(SetBackgroundVisibility("Back", false), SetBackgroundVisibility("Back", true), Click_Back);
        cursorMenu.AddMouseButtonToIndex(back.index, transform.Find("Back").Find("MouseButton"), false);
        cursorMenu.SetupCursorMatrix_UpDown(true);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Localization.onChangeLanguage += RefreshTexts;
        RefreshTexts();

        Hide();
    }

    private void AddRow(string name, Action<int> stepFunc) {
        Action<int> change = dir => {
            stepFunc(dir);
            Options.Save(true);
            RefreshTexts();
        };
        CursorMenu.Single single = cursorMenu.AddCursorAction(SetBackgroundVisibility(name, false), SetBackgroundVisibility(name, true), () => change(1));
        cursorMenu.AddMouseButtonToIndex(single.index, transform.Find(name).Find("MouseButton"), false);
        // The right click is attached straight to the row's button and passes dir -1 to the same
        // change action.
        transform.Find(name).Find("MouseButton").GetComponent<Button_UI>().MouseRightClickFunc = () => change(-1);
    }

    private static int Step(int index, int dir, int count) {
        // C# % keeps the sign of the dividend, so it is applied twice to wrap backwards: Step(0,
        // -1, 3) = ((-1 % 3) + 3) % 3 = 2.
        return ((index + dir) % count + count) % count;
    }

    private static float StepVolume(float volume, int dir) {
        // The volume becomes one of 11 steps from 0 to 1: 0.34 rounds to 3 and steps up to 0.4,
        // while 1.0 stepped up wraps to 0.
        return Step(Mathf.RoundToInt(volume * 10f), dir, 11) / 10f;
    }

    private static int GetResolutionIndex() {
        for (int i = 0; i < RESOLUTIONS.GetLength(0); i++) {
            if (RESOLUTIONS[i, 0] == Options.ResolutionWidth && RESOLUTIONS[i, 1] == Options.ResolutionHeight) return i;
        }
        return -1;
    }

    private void RefreshTexts() {
        transform.Find("Title").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Options).ToUpper();
        SetValue("Language", Localization.GetLanguageString(Localization.activeLanguage));
        // Volumes are kept as 0 to 1 and shown as whole percents, so 0.4 shows as 40%.
        SetValue("SoundVolume", Mathf.RoundToInt(Options.SoundVolume * 100f) + "%");
        SetValue("MusicVolume", Mathf.RoundToInt(Options.MusicVolume * 100f) + "%");
        SetValue("AmbientVolume", Mathf.RoundToInt(Options.AmbientVolume * 100f) + "%");
        SetValue("Resolution", Options.ResolutionWidth + "x" + Options.ResolutionHeight);
        SetValue("Fullscreen", Localization.GetString(Options.Fullscreen ? Localization.Key.Yes : Localization.Key.No).ToUpper());
        SetValue("LowMemoryMode", Localization.GetString(Options.LowMemoryMode ? Localization.Key.Yes : Localization.Key.No).ToUpper());
        Localization.SetText(transform, "Back", Localization.GetString(Localization.Key.Back).ToUpper());
    }

    private void SetValue(string name, string value) {
        Text uiText = transform.Find(name).Find("Value").GetComponent<Text>();
        uiText.font = Localization.GetFont();
        uiText.text = value;
    }

    private void Update() {
        cursorMenu.Update();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Click_Back();
        }
    }

    private void Click_Back() {
        // Does nothing until an owner has called SetBackFunc.
        if (backFunc != null) backFunc();
    }

    private Action SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    public void SetBackFunc(Action backFunc) {
        this.backFunc = backFunc;
    }

    public void Show() {
        gameObject.SetActive(true);
        RefreshTexts();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public static bool IsVisible() {
        // False before any Awake, after CleanUp, or while hidden.
        return instance != null && instance.gameObject.activeSelf;
    }

    /// <summary>
    /// Called before each scene load: the window belongs to the scene being left.
    /// </summary>
    public static void CleanUp() {
        instance = null;
    }
}
