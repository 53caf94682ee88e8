/*
 * Runs the credits screen of the main menu: localized thank-you text, four buttons that each
 * record an analytics event and open an outside web page, and one Back button that returns to the
 * main window. Awake fills the labels and subscribes the same delegate to language changes, so
 * text and fonts follow later switches, and OnDestroy removes that subscription. The buttons are
 * registered with a cursor menu by index for keyboard moves and through their "MouseButton"
 * children for the mouse. Update drives that menu and also returns to the main window on the back
 * input.
 */
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

public class Window_NinjaTycoon_Credits : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    /// <summary>
    /// Kept in a field so OnDestroy can remove the very delegate that Awake added to the event.
    /// </summary>
    private System.Action labelUpdate;

    private void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        labelUpdate = () => {
            transform.Find("Label_Developer").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_CheckOut").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_ThankYou").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Developer").GetComponent<Text>().text = Localization.GetString(Localization.Key.Developer);
            transform.Find("Label_CheckOut").GetComponent<Text>().text = Localization.GetString(Localization.Key.CheckOutSteamDiscussions);
            transform.Find("Label_ThankYou").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThankYouForSupport);
            Localization.SetText(base.transform, "Back", Localization.GetString(Localization.Key.Back).ToUpper());
        };
        // Run once right away because the event only fires on a later language change.
        labelUpdate();
        Localization.onChangeLanguage += labelUpdate;
        
        cursorMenu = new CursorMenu();
        // Each entry takes its index, then the entries before and after it, then two -1 values,
        // the callbacks that hide and show its highlight, and its click handler. The before and
        // after pairs form a ring, so moving past Back (4) returns to the first button (0), and
        // moving back from 0 lands on 4.
        cursorMenu.AddCursorAction(
            0, 4, 1, -1, -1, 
            SetBackgroundVisibility("Twitter", false),
            SetBackgroundVisibility("Twitter", true), 
            Click_Twitter
        );
        cursorMenu.AddCursorAction(
            1, 0, 2, -1, -1, 
            SetBackgroundVisibility("Facebook", false),
            SetBackgroundVisibility("Facebook", true), 
            Click_Facebook
        );
        cursorMenu.AddCursorAction(
            2, 1, 3, -1, -1, 
            SetBackgroundVisibility("Forum", false),
            SetBackgroundVisibility("Forum", true), 
            Click_Forum
        );
        cursorMenu.AddCursorAction(
            3, 2, 4, -1, -1, 
            SetBackgroundVisibility("Website", false),
            SetBackgroundVisibility("Website", true), 
            Click_Website
        );
        cursorMenu.AddCursorAction(
            4, 3, 0, -1, -1, 
            SetBackgroundVisibility("Back", false),
            SetBackgroundVisibility("Back", true), 
            Click_Back
        );
        // The index here must match the first number given to AddCursorAction for the same button,
        // or hovering one button would act on another entry.
        cursorMenu.AddMouseButtonToIndex(0, transform.Find("Twitter").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(1, transform.Find("Facebook").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(2, transform.Find("Forum").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(3, transform.Find("Website").Find("MouseButton"), false);
        cursorMenu.AddMouseButtonToIndex(4, transform.Find("Back").Find("MouseButton"), false);
        // Runs after every entry and mouse button is in place, then selects entry 0 so the first
        // button starts highlighted.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= labelUpdate;
    }

    private void Update() {

        cursorMenu.Update();
        
        // The back input has the same effect as clicking Back: both activate the main window.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Main);
        }

    }

    /// <summary>
    /// Each link handler records its own event name before opening its page.
    /// </summary>
    private void Click_Twitter() {
        Analytics.CustomEvent("endless_Twitter");
        Application.OpenURL("https://twitter.com/ExampleGameStudio");
    }

    private void Click_Facebook() {
        Analytics.CustomEvent("endless_Facebook");
        Application.OpenURL("https://www.facebook.com/ExampleGameStudio");
    }

    private void Click_Forum() {
        Analytics.CustomEvent("endless_Forum");
        Application.OpenURL("http://steamcommunity.com/app/" + "YOUR_STEAM_APP_ID" + "/discussions/0/");
    }

    private void Click_Website() {
        Analytics.CustomEvent("endless_Website");
        Application.OpenURL("http://www.game-site.example/");
    }

    private void Click_Back() {
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Main);
    }
    
    /// <summary>
    /// Builds the highlight callback for a named child. Showing plays the bubble tween and hiding
    /// plays the out tween, then the child's "Background" is switched to match. The child is looked
    /// up when the callback runs, not when it is built.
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
    /// Show and Hide only toggle the object. Update, and with it the back input, runs only while
    /// the object is active.
    /// </summary>
    public void Show() {
        transform.gameObject.SetActive(true);
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }

}
