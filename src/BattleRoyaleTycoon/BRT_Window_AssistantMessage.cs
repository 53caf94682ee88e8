/*
 * Shows one assistant message at a time in a single window. The window closes after ten seconds or
 * on its close button, and a new message replaces the text and restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// A short message from the assistant; it closes by itself after a while.
    /// </summary>
    public class BRT_Window_AssistantMessage : MonoBehaviour {

        private const float SHOW_TIME = 10f;

        private static BRT_Window_AssistantMessage instance;

        private float timer;

        private void Awake() {
            instance = this;
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;
            Hide();
        }

        private void Update() {
            // Uses unscaled time, so the countdown keeps running while the game's time scale is
            // slowed or zero.
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0f) Hide();
        }

        public static void Show(string message) {
            instance.gameObject.SetActive(true);
            instance.transform.SetAsLastSibling();
            instance.transform.Find("text").GetComponent<Text>().text = message;
            instance.timer = SHOW_TIME;
        }

        private void Hide() {
            gameObject.SetActive(false);
        }
    }
}
