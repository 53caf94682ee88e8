/*
 * Runs the main menu scene. Awake caches the IMainMenuWindow component behind each assigned
 * Transform, hides those windows and opens the press-any-button window. From then on every screen
 * change goes through ActivateWindow, which hides the current window and shows the one mapped to
 * the requested WindowType. A static instance lets other code switch windows through
 * ActiveWindow_Static and call ShowMainFirstTime, so both rely on Awake having run first.
 * ShowMainFirstTime also links the games carousel and the newsletter widget to localization and
 * analytics.
 */
using Rewired;
using myNameSpace.Util;
using Sound;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BattlesMainMenuHandler : MonoBehaviour {

    public enum WindowType { PressAnyButton, Main, LoadGame, Options, ReviewMessage, Play, Credits, GameMode, None }

    /// <summary>
    /// Set to true in Awake, marking that a menu handler has been created.
    /// </summary>
    public static bool alreadyInit = false;
    /// <summary>
    /// Used by the static methods, which throw a NullReferenceException if they are called before
    /// Awake assigns it.
    /// </summary>
    private static BattlesMainMenuHandler instance;

    private WindowType activeWindowType;
    private IMainMenuWindow activeWindow;

    public Window_Options window_Options;

    private IMainMenuWindow window_PressAnyButton;
    private IMainMenuWindow window_MainMenu;
    private IMainMenuWindow window_LoadGame;
    private IMainMenuWindow window_ReviewMessage;
    private IMainMenuWindow window_Play;
    private IMainMenuWindow window_Credits;
    private IMainMenuWindow window_GameMode;
    private IMainMenuWindow window_None;
    public Transform window_PressAnyButtonTrans;
    public Transform window_MainMenuTrans;
    public Transform window_LoadGameTrans;
    public Transform window_ReviewMessageTrans;
    public Transform window_PlayTrans;
    public Transform window_CreditsTrans;
    public Transform window_GameModeTrans;
    public Transform window_NoneTrans;

    public UnityEngine.UI.Text versionText;

    public Window_SteamFailed window_SteamFailed;
    public CalneVelWidget calneVelWidget;
    public EndlessNewsletter endlessNewsletter;

    private void Awake() {
        alreadyInit = true;
        instance = this;

        // Listeners are cleared before this one is registered, so any listeners added earlier are
        // dropped.
        Event_Speaker.Reset_Listeners();
        Event_Speaker.Add_Listener(Event_Callback, "BattlesMainMenuHandler");



        V_TimeScaleManager.ResetEffects();

        versionText.text = "v0.08 - 23-01-2019";

        window_PressAnyButton = window_PressAnyButtonTrans.GetComponent<IMainMenuWindow>();
        window_MainMenu = window_MainMenuTrans.GetComponent<IMainMenuWindow>();
        window_ReviewMessage = window_ReviewMessageTrans.GetComponent<IMainMenuWindow>();
        window_Play = window_PlayTrans.GetComponent<IMainMenuWindow>();
        window_Credits = window_CreditsTrans.GetComponent<IMainMenuWindow>();
        window_LoadGame = window_LoadGameTrans.GetComponent<IMainMenuWindow>();
        window_None = window_NoneTrans.GetComponent<IMainMenuWindow>();

        // All cached windows except the press-any-button one are hidden. ActivateWindow shows that
        // one next and only hides the previously active window, which is null on this first call.
        window_MainMenu.Hide();
        window_ReviewMessage.Hide();
        window_Play.Hide();
        window_Credits.Hide();
        window_LoadGame.Hide();
        window_None.Hide();

        // The options window returns to the main menu through this callback.
        window_Options.SetBackFunc(delegate () {
            ActiveWindow_Static(WindowType.Main);
        });

        ActivateWindow(WindowType.PressAnyButton);

        Debug.Log("IsLittleEndian: " + BitConverter.IsLittleEndian);

        Cursor.visible = true;
    }

    private void Start() {
        window_SteamFailed.Hide();
        Music_Player.Play(Music_Player.Music.MainMenu);
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {

    }

    /// <summary>
    /// Switches to the main menu and hooks up the carousel and newsletter. Each call adds new
    /// handlers to these events, so calling it again makes each handler run once per call.
    /// </summary>
    public static void ShowMainFirstTime()
    {
        ActiveWindow_Static(WindowType.Main);

        instance.calneVelWidget.EnableCarousel();

        // The text is set once now and again on each language change, so the widget follows the
        // current font and string.
        Action langCalneVel = delegate () {
            instance.calneVelWidget.SetText(Localization.GetFont(), Localization.GetString(Localization.Key.MoreCalneVelStudiosGames));
        };
        langCalneVel();
        Localization.onChangeLanguage += langCalneVel;

        instance.calneVelWidget.OnClickGame += delegate (object sender, EventArgs e) {
            var game = sender as CalneVelWidget.CalneVelWidget_Game;
            // Spaces are stripped to form the event name, so a game named "Space Battle" is logged
            // as "endless_SpaceBattle", with its url and discount as parameters.
            string eventName = "endless_" + game.name.Replace(" ", String.Empty);
            Analytics.CustomEvent(eventName, new Dictionary<string, object> { { "url", game.url }, { "discount", game.discount } });
        };

        instance.endlessNewsletter.OnNewsletterSignup += delegate (object sender, EventArgs e) {
            Analytics.CustomEvent("endless_NewsletterSignup");
        };

    }


    /// <summary>
    /// Static entry point for UI callbacks that forwards to the single instance.
    /// </summary>
    public static void ActiveWindow_Static(WindowType windowType) {
        instance.ActivateWindow(windowType);
    }
    /// <summary>
    /// Hides the current window first so only one window is visible at a time. A value with no
    /// matching case leaves activeWindow unchanged, so the window just hidden is shown again.
    /// </summary>
    private void ActivateWindow(WindowType windowType) {
        if (activeWindow != null) {
            activeWindow.Hide();
        }
        activeWindowType = windowType;
        switch (windowType) {
            case WindowType.PressAnyButton:
                activeWindow = window_PressAnyButton;
                break;
            case WindowType.Main:
                activeWindow = window_MainMenu;
                break;
            case WindowType.LoadGame:
                activeWindow = window_LoadGame;
                break;
            case WindowType.Options:
                activeWindow = window_Options;
                break;
            case WindowType.ReviewMessage:
                activeWindow = window_ReviewMessage;
                break;
            case WindowType.Play:
                activeWindow = window_Play;
                break;
            case WindowType.Credits:
                activeWindow = window_Credits;
                break;
            case WindowType.GameMode:
                activeWindow = window_GameMode;
                break;
            case WindowType.None:
                activeWindow = window_None;
                break;
            default:
                break;
        }
        activeWindow.Show();
    }
}
