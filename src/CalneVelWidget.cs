/*
 * Shows the entries of gameArr one at a time in the child "Game/Text". After EnableCarousel it
 * moves to the next entry every CAROUSEL_TIME seconds. A click on the child "Game" opens the url
 * of the entry shown and raises OnClickGame. gameIndex is the state that the click handler, Update
 * and ShowGame share.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's "more games" panel: a title and a carousel that shows the studio's games one at a
/// time. Clicking the game shown opens its page.
/// </summary>
public class CalneVelWidget : MonoBehaviour {

    [Serializable]
    public class CalneVelWidget_Game {
        public string name;
        public string url;
        public int discount;
    }

    private const float CAROUSEL_TIME = 4f;

    public event EventHandler OnClickGame;

    public CalneVelWidget_Game[] gameArr = new CalneVelWidget_Game[0];

    private bool isCarouselEnabled;
    private int gameIndex;
    private float carouselTimer;

    private void Awake() {
        // Needs a child "Game" with a Button_UI. The handler reads gameIndex when the click
        // happens, so it follows the carousel. The event's sender is the clicked game entry.
        transform.Find("Game").GetComponent<Button_UI>().ClickFunc = () => {
            if (gameArr.Length == 0) return;
            CalneVelWidget_Game game = gameArr[gameIndex];
            Application.OpenURL(game.url);
            OnClickGame?.Invoke(game, EventArgs.Empty);
        };
    }

    public void SetText(Font font, string text) {
        Text uiText = transform.Find("Text").GetComponent<Text>();
        uiText.font = font;
        uiText.text = text;
    }

    public void EnableCarousel() {
        isCarouselEnabled = true;
        ShowGame(0);
    }

    private void Update() {
        if (!isCarouselEnabled || gameArr.Length == 0) return;
        // Unscaled time keeps the carousel turning while the time scale is zero.
        carouselTimer += Time.unscaledDeltaTime;
        if (carouselTimer >= CAROUSEL_TIME) {
            carouselTimer = 0f;
            // Wraps around: with 3 games, index 2 goes back to 0.
            ShowGame((gameIndex + 1) % gameArr.Length);
        }
    }

    private void ShowGame(int gameIndex) {
        this.gameIndex = gameIndex;
        transform.Find("Game/Text").GetComponent<Text>().text = gameArr.Length > 0 ? gameArr[gameIndex].name : "";
    }
}
