/*
 * A message panel reached through static methods. Awake stores the instance, centres the panel,
 * finds the Message text and the Loading child, clears the text and hides the panel. The static
 * Show, Hide, AddMessage, ClearMessages and IsVisible_Static methods forward to that stored
 * instance, so they depend on Awake having run. Update spins the loading icon only while the panel
 * is active.
 */
using myUtility;
using UnityEngine;
using UnityEngine.UI;

public class WorkshopScene_WorkshopResult : MonoBehaviour
{
    private static WorkshopScene_WorkshopResult instance;

    private Text messagesText;
    private Transform loadingTransform;

    private Vector3 loadingEuler;

    private void Awake()
    {
        // Every static method reads this field; a later Awake replaces it.
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        messagesText = transform.Find("Message").GetComponent<Text>();

        loadingTransform = transform.Find("Loading");
        loadingEuler = Vector3.zero;

        ClearMessages();

        Hide_Instance();
    }

    private void Update()
    {
        // Turns 360 degrees per second, so at 60 frames per second each frame adds 6 degrees.
        loadingEuler.z += 360f * Time.deltaTime;
        loadingTransform.localEulerAngles = loadingEuler;
    }

    private void Show_Instance(string message)
    {
        gameObject.SetActive(true);

        // Replaces any earlier text, including lines added through AddMessage.
        instance.messagesText.text = message;
    }

    public static void ClearMessages()
    {
        instance.messagesText.text = string.Empty;
    }

    public static void AddMessage(string message)
    {
        // Adds a line break before each message, so after ClearMessages the text opens with a line
        // break.
        instance.messagesText.text += "\n" + message;
    }

    public static void Hide()
    {
        instance.Hide_Instance();
    }

    private void Hide_Instance()
    {
        gameObject.SetActive(false);
    }

    public static void Show(string message)
    {
        instance.Show_Instance(message);
    }

    public static bool IsVisible_Static()
    {
        return instance.IsVisible();
    }
    private bool IsVisible()
    {
        return gameObject.activeSelf;
    }

}
