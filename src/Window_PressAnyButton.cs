using UnityEngine;

/// <summary>
/// The menu's first window: any key or click goes on to the main window.
/// </summary>
public class Window_PressAnyButton : MonoBehaviour, IMainMenuWindow {

    private void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void Update() {
        if (Input.anyKeyDown) {
            BattlesMainMenuHandler.ShowMainFirstTime();
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
