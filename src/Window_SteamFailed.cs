/*
 * Keeps the window and its Container child active from Awake until Hide deactivates the whole
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using DevionGames.UIWidgets;

public class Window_SteamFailed : MonoBehaviour {

    

    private void Awake() {
        
        gameObject.SetActive(true);
        transform.Find("Container").gameObject.SetActive(true);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
