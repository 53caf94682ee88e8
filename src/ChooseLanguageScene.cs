/*
 * Presents the language picker. Start builds one choice per supported language, each labelled
 * through Localization, and shows them in the shared multiple-choice window with no title. Picking
 * a choice saves that language through Options and then loads the main menu. The button hint
 * sprite is set at start and refreshed whenever the input device changes.
 */
using Sound;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseLanguageScene : MonoBehaviour {
    private void Start() {
        var choices = new List<Window_MultipleChoice.Choice>();
        // Each callback captures its own language constant, so the order of these Add calls only
        // sets the order in which the choices are shown.
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.English),
            delegate () { SetLanguage(Localization.Language.English); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.French),
            delegate () { SetLanguage(Localization.Language.French); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.German),
            delegate () { SetLanguage(Localization.Language.German); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Spanish),
            delegate () { SetLanguage(Localization.Language.Spanish); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Portuguese_Brazil),
            delegate () { SetLanguage(Localization.Language.Portuguese_Brazil); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Portuguese),
            delegate () { SetLanguage(Localization.Language.Portuguese); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Russian),
            delegate () { SetLanguage(Localization.Language.Russian); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Chinese_Simplified),
            delegate () { SetLanguage(Localization.Language.Chinese_Simplified); }));
        choices.Add(new Window_MultipleChoice.Choice(
            Localization.GetLanguageString(Localization.Language.Korean),
            delegate () { SetLanguage(Localization.Language.Korean); }));
        Window_MultipleChoice.Show(string.Empty, choices.ToArray());

        // Subscribing and then calling once sets the right sprite at start as well as after any
        // later input change.
        InputHandler.onChangeInput += OnChangeInput;

        OnChangeInput();

        Cursor.visible = true;
    }

    private void OnChangeInput() {
        // Finds the child named "Button" on every call and gives its Image the prompt for the
        // Menu_Select action of the current input.
        transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }
    private void SetLanguage(Localization.Language language) {
        // The language is stored before loading, so it is already set when the main menu scene
        // starts.
        Options.SetLanguage(language);
        Loader.LoadMainMenu();
    }
}
