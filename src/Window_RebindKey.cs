/*
 * A full-screen prompt asking the player to press a key, relabelled on every language change and
 * shown or hidden by toggling its object.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class Window_RebindKey : MonoBehaviour, IMainMenuWindow {

    private System.Action localizationUpdate;

    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Zeroing both offsets makes the rect match its anchors, stretching it over the area they
        // span.
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        localizationUpdate = () => {
            transform.Find("Text").GetComponent<UnityEngine.UI.Text>().font = Localization.GetFont();
            transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = Localization.GetString(Localization.Key.PressKeyToBind).ToUpper();
        };
        localizationUpdate();
        // The handler is removed in OnDestroy, so it does not run on language changes after this
        // object is destroyed.
        Localization.onChangeLanguage += localizationUpdate;

        Hide();
    }

    private void OnDestroy() {
        // localizationUpdate is only null if Awake never ran, so there is nothing to unsubscribe.
        if (localizationUpdate != null) {
            Localization.onChangeLanguage -= localizationUpdate;
        }
    }

    private void Update() {
    }

    public void Show() {
        gameObject.SetActive(true);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
