/*
 * Awake registers the buttons in a CursorMenu in a fixed top-to-bottom order. Each button has a
 * highlight action that bubbles the button in, an unhighlight action that tweens it out, and a
 * click action. The Back label is set once and again on every language change. Show decides which
 * optional buttons are visible and opens the help panel; Hide closes both.
 */
using System;
using UnityEngine;

/// <summary>
/// The menu's Play window: a new game or the newest save of either game, NinjaTycoon's arcade mode
/// once it is unlocked, and NinjaTycoon's list of saves. The help panel shows beside it.
/// </summary>
public class Window_Play : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;

    private void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Kept as a delegate so that the same text update runs now and again on each language
        // change.
        Action labelUpdate = () => {
            Localization.SetText(transform, "Back", Localization.GetString(Localization.Key.Back).ToUpper());
        };
        labelUpdate();
        Localization.onChangeLanguage += labelUpdate;

        cursorMenu = new CursorMenu();
        // The order of these calls is the order of the cursor's up/down list.
        AddButton("BattleRoyaleTycoon", () => V_GameHandler.Load(V_GameHandler.SceneType.BattleRoyaleTycoon));
        AddButton("BattleRoyaleTycoon_Continue", BattleRoyaleTycoon.FileSystem.Continue);
        AddButton("NinjaTycoon", NinjaTycoon.StartNewGame);
        AddButton("NinjaTycoon_Arcade", NinjaTycoon.StartNewGameArcade);
        AddButton("NinjaTycoon_Continue", NinjaTycoon.FileSystem.Continue);
        AddButton("NinjaTycoon_LoadGame", () => BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.LoadGame));
        AddButton("Back", Click_Back);
        cursorMenu.SetupCursorMatrix_UpDown(true);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void AddButton(string name, Action clickFunc) {
        CursorMenu.Single single = cursorMenu.AddCursorAction(SetBackgroundVisibility(name, false), SetBackgroundVisibility(name, true), clickFunc);
        cursorMenu.AddMouseButtonToIndex(single.index, transform.Find(name).Find("MouseButton"), false);
    }

    private void Update() {
        cursorMenu.Update();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Click_Back();
        }
    }

    private void Click_Back() {
        // Back and the back button both return to the main menu window rather than to a stored
        // caller.
        BattlesMainMenuHandler.ActiveWindow_Static(BattlesMainMenuHandler.WindowType.Main);
    }

    private Action SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            // Selecting a button bubbles it in and deselecting tweens it out, each time together
            // with its highlight background.
            if (visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            } else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Continue shows only when that game has a save, Arcade only once it is unlocked.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
        // Checked on every Show, so a save made or a mode unlocked since the last visit changes
        // which buttons appear.
        transform.Find("BattleRoyaleTycoon_Continue").gameObject.SetActive(BattleRoyaleTycoon.FileSystem.CanContinue());
        transform.Find("NinjaTycoon_Continue").gameObject.SetActive(NinjaTycoon.FileSystem.CanContinue());
        transform.Find("NinjaTycoon_Arcade").gameObject.SetActive(Options.ArcadeModeUnlocked);
        Window_MainMenuHelp.Show();
    }

    public void Hide() {
        gameObject.SetActive(false);
        Window_MainMenuHelp.Hide();
    }
}
