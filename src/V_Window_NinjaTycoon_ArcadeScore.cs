/*
 * Shows an arcade score panel that is created from a prefab on first use and reached through
 * static Show and Hide calls. Init instantiates the prefab under the UI container and invokes
 * Setup by reflection; Setup records the instance and starts the panel hidden. Show_Instance
 * resets the score to zero and, on first use, hooks the time tick to keep it updated.
 */
using Sound;
using ExtensionMethods;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_ArcadeScore : MonoBehaviour {
    public V_Window_NinjaTycoon_ArcadeScore() { }

    /// <summary>
    /// The declaring type's full name, used both to resolve the type for reflection and to build
    /// the prefab path "V_Window/pf" plus that name.
    /// </summary>
    private readonly static string windowTypeName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.ToString();
    private static V_Window_NinjaTycoon_ArcadeScore instance;
    private static Action dgn;
    private Text scoreText;
    private bool scoreTickSubscribed;

    public static V_Window_NinjaTycoon_ArcadeScore GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {

        // A panel is built only while no instance has been recorded, so repeated calls reuse the
        // first one.
        if (instance == null) {
            System.Type windowBaseType = System.Type.GetType(V_Window_NinjaTycoon_ArcadeScore.windowTypeName);
            Transform windowObject = GameObject.Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + V_Window_NinjaTycoon_ArcadeScore.windowTypeName), UICanvas.uiContainer).transform;
            // Calling Setup here sets instance before Init returns; Awake also runs Setup, so each
            // run sets instance again and hides the panel.
            windowBaseType.GetMethod("Setup").Invoke(windowObject.GetComponent(windowBaseType), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;
        // Zero anchored position and size delta make the rect fill exactly its anchor area.
        this.gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        this.gameObject.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
        Action a1 = () => { };
        a1();
        Localization.onChangeLanguage += new Action(a1);
        Hide_Instance();
    }
    private void OnChangeInput() {

    }
    private void Start() {

        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance() {
        this.gameObject.SetActive(true);
        transform.Find("arcadeScoreLabel").GetComponent<Text>().text = Localization.GetString(Localization.Key.ArcadeScore).ToUpper();
        Text arcadeScoreText = transform.Find("arcadeScore").GetComponent<Text>();
        arcadeScoreText.text = "0";
        // Kept in a field so the single tick handler always writes to the text found by the latest
        // Show.
        scoreText = arcadeScoreText;
        // A single tick handler is added on the first Show; it refreshes the score text on every tick.
        if (!scoreTickSubscribed) {
            scoreTickSubscribed = true;
            TimeTickSystem.OnTimeTick += delegate (object sender, TimeTickSystem.OnTimeTickEventArgs e) {
                scoreText.text = NinjaTycoon.MapLevel.GetArcadeScore().ToString();
            };
        }
    }
    public void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Both static entry points go through Init, so callers need no prior setup.
    /// </summary>
    public static void Show() {
        Init();
        instance.Show_Instance();
    }
    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }

}
