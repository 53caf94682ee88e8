/*
 * Shows a localized loading label and, only when Loader loads asynchronously, a bar scaled to its
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour
{
    void Awake()
    {
        transform.Find("Loading_Label").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Loading_Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Loading).ToUpper() + "...";
        transform.Find("Loading_Bar").gameObject.SetActive(Loader.loadAsync);
    }

    private void LateUpdate()
    {
        //Scale the bar with the current progress value
        if (Loader.loadAsync) {
            // Loader's progress sets the x scale directly, so values from 0 to 1 fill the bar from
            // empty to full.
            transform.Find("Loading_Bar").Find("BarIn").localScale = new Vector3(Loader.GetLoadingProgress(), 1f, 1f);
        }
    }
}
