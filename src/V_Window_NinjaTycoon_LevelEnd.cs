using System;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// Shown when the clan leader falls. Continue runs the given action; on the final level the game
/// is won, otherwise the player picks the ninjas who go on to the next level.
/// </summary>
public class V_Window_NinjaTycoon_LevelEnd : MonoBehaviour {

    private static V_Window_NinjaTycoon_LevelEnd instance;

    private Action onContinue;

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_LevelEnd)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Localization.SetText(transform, "continueBtn", Localization.GetString(Localization.Key.Ok).ToUpper());
        transform.Find("continueBtn").GetComponent<Button_UI>().ClickFunc = Continue;
        Hide_Instance();
    }

    private void Show_Instance(Action onContinue) {
        this.onContinue = onContinue;
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);
        transform.Find("text").GetComponent<Text>().text = Localization.GetString(Localization.Key.CompleteAssassinateClanLeader);
    }

    private void Continue() {
        Hide_Instance();
        onContinue?.Invoke();
        if (MapLevel.IsFinalLevel()) {
            V_Window_NinjaTycoon_GameWin.Show();
        } else {
            V_Window_NinjaTycoon_PopupMultiNinjaList.Show(Ninja.GetNinjaListInLevel(), MapLevel.LoadNextLevel, MapLevel.GetNumberOfNinjasToTakeToNextLevel());
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(Action onContinue) {
        Init();
        instance.Show_Instance(onContinue);
    }
}
