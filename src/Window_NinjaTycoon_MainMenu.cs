/*
 * Runs the main menu, with Play, Options, Workshop, Credits and Quit on a five-entry cursor menu
 * that works with keys or the mouse, and keeps its labels and fonts in step with the current
 * language. Most choices switch to another window through BattlesMainMenuHandler, and Workshop
 * loads a separate scene by name. Quit hides this window behind a yes/no dialog that either moves
 * on to the review message or brings the menu back. Showing or hiding this window also shows or
 * hides the workshop showcase. Awake ends by sending all stats through the stats helper.
 */
using System;
using Sound;
using UnityEngine;
using UnityEngine.UI;

public class Window_NinjaTycoon_MainMenu : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    private System.Action labelUpdate;
    public GameObject window_KeyboardDefaultsChanged;

    private void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // One delegate sets every font and text, so a language switch refreshes the whole menu in
        // a single call.
        labelUpdate = () => {
            transform.Find("Play").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Options").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Newsletter").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Newsletter").Find("Text2").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Credits").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Workshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Quit").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Play").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Play).ToUpper();
            transform.Find("Options").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Options).ToUpper();
            transform.Find("Newsletter").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Newsletter).ToUpper();
            transform.Find("Newsletter").Find("Text2").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewsletterSignUp);
            transform.Find("Workshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Workshop).ToUpper();
            transform.Find("Credits").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Credits).ToUpper();
            transform.Find("Quit").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Quit).ToUpper();
        };
        labelUpdate();
        // Removed again in OnDestroy, so a destroyed menu is not called on a later language
        // change.
        Localization.onChangeLanguage += labelUpdate;
        
        cursorMenu = new CursorMenu();
        // The first number is the entry index, the next two are the entries before and after it,
        // and the callbacks hide the highlight, show it, and handle the click. Quit (4) wraps to
        // Play (0), and Play wraps back to Quit.
        cursorMenu.AddCursorAction(
            0, 4, 1, -1, -1,
            SetBackgroundVisibility("Play", false),
            SetBackgroundVisibility("Play", true),
            Click_Play
        );
        cursorMenu.AddCursorAction(
            1, 0, 2, -1, -1,
            SetBackgroundVisibility("Options", false),
            SetBackgroundVisibility("Options", true), 
            Click_Options
        );
        cursorMenu.AddCursorAction(
            2, 1, 3, -1, -1,
            SetBackgroundVisibility("Workshop", false),
            SetBackgroundVisibility("Workshop", true), 
            Click_Workshop
        );
        cursorMenu.AddCursorAction(
            3, 2, 4, -1, -1,
            SetBackgroundVisibility("Credits", false),
            SetBackgroundVisibility("Credits", true), 
            Click_Credits
        );
        cursorMenu.AddCursorAction(
            4, 3, 0, -1, -1,
            SetBackgroundVisibility("Quit", false),
            SetBackgroundVisibility("Quit", true), 
            Click_Quit
        );

        cursorMenu.SetupDirections();
        // Highlights Play, entry 0, as soon as the menu is built.
        cursorMenu.SelectFirstAction();

        // Each index matches the first number of the AddCursorAction call for the same button, so
        // the mouse and the keys select the same entry.
        cursorMenu.AddMouseButtonToIndex(0, transform.Find("Play").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(1, transform.Find("Options").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(2, transform.Find("Workshop").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(3, transform.Find("Credits").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(4, transform.Find("Quit").Find("MouseButton"), false);

        // Sends all stats through the stats helper each time a main menu instance wakes.
        Steamworks_Stats.SendAllStats();
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= labelUpdate;
    }

    private void Click_Play() {
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Play);
    }

    private void Click_Workshop() {
        // Leaves the menu by loading another scene by name, while the other choices only switch
        // windows inside this scene.
        Loader.Load("NinjaTycoon_Workshop");
    }

    private void Click_Credits() {
        Analytics.CustomEvent("mainMenu_Credits");
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Credits);
    }

    private void Click_Options() {
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Options);
    }

    /// <summary>
    /// The menu is hidden first so only the dialog shows. The first callback moves on to the review
    /// message window, and the second makes this menu active again.
    /// </summary>
    private void Click_Quit() {
        gameObject.SetActive(false);
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.QuitGame).ToUpper(), Window_QuestionDialog.Buttons.YesNo, () => {
            BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.ReviewMessage);
        }, () => {
            gameObject.SetActive(true);
        });
    }
    
    /// <summary>
    /// Builds a highlight callback: showing plays the bubble tween, hiding plays the out tween, and
    /// the child's "Background" is switched to match. The lookup happens each time the callback
    /// runs.
    /// </summary>
    private System.Action SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            if (visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            }
            else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); 
        };
    }

    /// <summary>
    /// The workshop showcase follows this window, appearing and disappearing with it.
    /// </summary>
    public void Show() {
        transform.gameObject.SetActive(true);
        Window_WorkshopShowcase.Show();
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
        Window_WorkshopShowcase.Hide();
    }

}
