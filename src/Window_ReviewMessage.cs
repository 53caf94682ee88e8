/*
 * A review prompt with two choices, both of which end the application. Awake fills the buttons and
 * message from localized strings, refreshes them on language change, and builds a two-entry
 * CursorMenu whose selection plays a tween and toggles the button's Background. Opening the store
 * page logs an event, opens the review URL, then quits half a second later; Quit logs its event
 * and quits at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DevionGames.UIWidgets;

public class Window_ReviewMessage : MonoBehaviour, IMainMenuWindow {

    private const string STEAM_APP_ID = "YOUR_STEAM_APP_ID";

    private CursorMenu cursorMenu;
    private System.Action localizationUpdate;

    public GameObject worldLogo;


    /// <summary>
    /// Unlike the other menu windows, Awake does not hide this one, so it starts in whatever active
    /// state the scene gives it.
    /// </summary>
    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        localizationUpdate = () => {
            transform.Find("OpenSteamPage").Find("Text").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();
            transform.Find("Quit").Find("Text").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();
            transform.Find("ReviewTextRelease").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();

            transform.Find("OpenSteamPage").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.OpenSteamPage).ToUpper();
            transform.Find("Quit").Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.Menu_Quit).ToUpper();
            // The message is several localized paragraphs joined by blank lines; two of them take
            // the game name as a format argument.
            transform.Find("ReviewTextRelease").GetComponent<UnityEngine.UI.Text>().text =
                Localization.GetString(Localization.Key.Howdy) + "\n\n" +
                Localization.GetString(Localization.Key.ImTheDeveloperGeneric, "Battle Royale Tycoon") + "\n\n" +
                Localization.GetString(Localization.Key.IdLikeToAskYouToWriteAReview) + "\n\n" +
                BattleRoyaleTycoon.BRT_Localization.GetString(BattleRoyaleTycoon.BRT_Localization.Key.ActivelyDeveloping) + "\n\n" +
                Localization.GetString(Localization.Key.SteamReviewsHelpMakeTheGameBetter, "Battle Royale Tycoon") + "\n\n" +
                Localization.GetString(Localization.Key.SoLetMeKnowAnyThoughtsYouHave) + "\n\n" +
                Localization.GetString(Localization.Key.ManyThanks);
        };
        localizationUpdate();
        // Subscribed once in Awake and removed in OnDestroy.
        Localization.onChangeLanguage += localizationUpdate;

        cursorMenu = new CursorMenu();

        // Index 0 is the store button and index 1 the quit button, matching the
        // AddMouseButtonToIndex calls below.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
            SetBackgroundVisibility("OpenSteamPage", false),
            SetBackgroundVisibility("OpenSteamPage", true),
            Click_OpenSteamPage
        );
        cursorMenu.AddCursorAction(1, 0, 0, -1, -1,
            SetBackgroundVisibility("Quit", false), 
            SetBackgroundVisibility("Quit", true),
            Click_Quit
        );
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        cursorMenu.AddMouseButtonToIndex(0, base.transform.Find("OpenSteamPage").Find("MouseButton"));
        cursorMenu.AddMouseButtonToIndex(1, base.transform.Find("Quit").Find("MouseButton"));
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void OnDestroy() {
        if (localizationUpdate != null) {
            Localization.onChangeLanguage -= localizationUpdate;
        }
    }
    
    private void Click_OpenSteamPage() {
        Analytics.CustomEvent("quit_Review");
        // Keeping the app running when the browser takes focus lets the delayed quit timer still
        // fire.
        Application.runInBackground = true;
        Application.OpenURL("http://store.steampowered.com/recommended/recommendgame/" + STEAM_APP_ID);
        // The half-second delay gives OpenURL time to hand the link over before the application
        // exits.
        CodeMonkey.Utils.FunctionTimer.Create(Application.Quit, 0.5f);
    }

    private void Click_Quit() {
        Analytics.CustomEvent("quit_Quit");
        Application.Quit();
    }

    private Action SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate {
            // Selecting bubbles the button in and deselecting tweens it out, alongside the
            // Background toggle.
            if(visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            }else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    public void Show() {
        gameObject.SetActive(true);
        // Hiding the world logo keeps it from showing behind this message; Hide does not turn it
        // back on.
        worldLogo.SetActive(false);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
