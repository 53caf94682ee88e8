/*
 * Shows a short card recommending a controller. The localized text sits over a black image that
 * fades out and then back in across a two-second timer. After that it loads the language picker or
 * the main menu, depending on Options.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControllerRecommendedHandler : MonoBehaviour {
    public Image blackImage;
    public Text text;
    private float timer = 2f;
    public Color color = new Color(0, 0, 0, 1);

    private void Start() {
        color = new Color(0, 0, 0, 1);
        blackImage.color = color;
        text.font = Localization.GetFont();
        text.text = Localization.GetString(Localization.Key.ControllerRecommended).ToUpper();
        if (!Application.isEditor) { 
            return;
        } else {
            // In the editor the timer starts at zero, so the first Update goes straight to the
            // next scene.
            timer = 0;
        }
    }

    private void Update() {
        // Alpha changes by 3 per second, so the black image clears in about a third of a second,
        // then fades back in once the timer drops below 0.5 s.
        if (timer > 1f) {
            color.a -= 3 * Time.deltaTime;
            if (color.a < 0) {
                color.a = 0;
            }
            blackImage.color = color;
        }
        if (timer < .5f) {
            color.a += 3 * Time.deltaTime;
            if (color.a > 1) {
                color.a = 1;
            }
            blackImage.color = color;
        }
        timer -= Time.deltaTime;
        if (timer <= 0) {
            if (Options.ShowChooseLanguage()) {
                Loader.Load("ChooseLanguage");
            } else {
                Loader.LoadMainMenu();
            }
        }
    }

}
