/*
 * Awake registers the scene's window as the static instance and hides it, and the static calls
 * rely on that. Each frame, Update first adds pieces along the top edge at the spawn rate. It then
 * moves and spins every piece and destroys those that reach the bottom edge. Hide destroys the
 * remaining pieces at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confetti raining down over the screen while shown, in real time so it falls while the game
/// is paused. StopSpawning lets the pieces already falling finish.
/// </summary>
public class Window_Confetti : MonoBehaviour {

    /// <summary>
    /// 0.02 s between pieces gives 50 pieces per second of real time.
    /// </summary>
    private const float SPAWN_INTERVAL = .02f;
    private const float FALL_SPEED = 300f;
    private const float SPIN_SPEED = 180f;

    private static Window_Confetti instance;

    private readonly List<RectTransform> pieceList = new List<RectTransform>();
    private bool isSpawning;
    private float spawnTimer;

    private void Awake() {
        instance = this;
        Hide_Instance();
    }

    public static void Show_Static() {
        instance.Show_Instance();
    }

    public static void Hide_Static() {
        instance.Hide_Instance();
    }

    public static void StopSpawning() {
        instance.isSpawning = false;
    }

    public void Show_Instance() {
        gameObject.SetActive(true);
        isSpawning = true;
    }

    public void Hide_Instance() {
        foreach (RectTransform piece in pieceList) {
            Destroy(piece.gameObject);
        }
        pieceList.Clear();
        isSpawning = false;
        gameObject.SetActive(false);
    }

    private void Update() {
        float halfWidth = Screen.width * .5f, halfHeight = Screen.height * .5f;
        if (isSpawning) {
            spawnTimer -= Time.unscaledDeltaTime;
            // A loop rather than an if, so a long frame catches up: a 0.1 s frame spawns five
            // pieces. Show does not reset the timer, so leftover time carries over.
            while (spawnTimer <= 0f) {
                spawnTimer += SPAWN_INTERVAL;
                RectTransform piece = new GameObject("Confetti", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
                piece.SetParent(transform, false);
                piece.sizeDelta = new Vector2(8, 16);
                // Positions are relative to the anchor: x anywhere across the screen width, y at
                // the top edge.
                piece.anchoredPosition = new Vector2(Random.Range(-halfWidth, halfWidth), halfHeight);
                piece.GetComponent<Image>().color = new Color(Random.value, Random.value, Random.value);
                pieceList.Add(piece);
            }
        }
        pieceList.RemoveAll(piece => {
            piece.anchoredPosition += new Vector2(0, -FALL_SPEED * Time.unscaledDeltaTime);
            piece.Rotate(0, 0, SPIN_SPEED * Time.unscaledDeltaTime);
            // A piece is destroyed once it reaches the bottom edge; at 300 units a second it
            // crosses a 1080-high screen in 3.6 s.
            if (piece.anchoredPosition.y > -halfHeight) return false;
            Destroy(piece.gameObject);
            return true;
        });
    }
}
