/*
 * Lists the ninjas in Ninja.recruitNinjaList as rows, each with a name and four skill bars, cloned
 * from a hidden template into a container. While the window is shown it follows the recruit
 * events: a new recruit appends one row, while a recruit or an expiry rebuilds all rows from the
 * list. Each row is placed by how many rows transformList already tracks, so that list and the
 * container's children must be cleared together. Setup ends by calling Hide_Instance, so the
 * window begins hidden and with no event handlers attached.
 */
using CodeMonkey.Utils;
using static NinjaTycoon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_RecruitNinja_Old : MonoBehaviour {
    private const string windowTypeName = "V_Window_NinjaTycoon_RecruitNinja_Old";

    private static V_Window_NinjaTycoon_RecruitNinja_Old instance;

    private Transform copy;
    private Transform container;
    /// <summary>
    /// Holds the rows in creation order; its count sets the vertical offset of the next row.
    /// </summary>
    private List<Transform> transformList;

    public static V_Window_NinjaTycoon_RecruitNinja_Old GetInstance() {
        Init();
        return instance;
    }

    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);
            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }

    private void Awake() {
        Setup();
    }

    public void Setup() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action localizationChangeFunc = delegate () {
            
        };
        localizationChangeFunc.Invoke();
        Localization.onChangeLanguage += localizationChangeFunc;

        copy = transform.Find("Copy");
        copy.gameObject.SetActive(false);

        container = transform.Find("Container");

        transformList = new List<Transform>();

        Hide_Instance();
    }

    void OnChangeInput() {
        
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();

    }

    /// <summary>
    /// Each call removes and re-adds the three handlers, and hide removes them, so repeated shows
    /// keep a single subscription.
    /// </summary>
    public void Show_Instance() {
        gameObject.SetActive(true);

        // Rebuilding on every show picks up changes made while the window was hidden, since the
        // handlers are detached then.
        SetupNinjaList();

        Ninja.OnNewNinjaRecruit -= OnNewNinjaRecruit;
        Ninja.OnRecruitNinja -= OnRecruitNinja;
        Ninja.OnExpiredNinjaRecruit -= OnExpiredNinjaRecruit;
        Ninja.OnNewNinjaRecruit += OnNewNinjaRecruit;
        Ninja.OnRecruitNinja += OnRecruitNinja;
        Ninja.OnExpiredNinjaRecruit += OnExpiredNinjaRecruit;
    }

    private void SetupNinjaList() {
        transformList.Clear();
        MyUtils.DestroyChildren(container);

        foreach (Ninja ninja in Ninja.recruitNinjaList) {
            AddNinja(ninja);
        }
    }

    private void AddNinja(Ninja ninja) {
        // Each row sits 25 units below the previous one. With two rows already in the list, the
        // next row goes at y -50.
        Transform ninjaTransform = MyUtils.CloneTransform(copy, container, "ninja", new Vector2(0, -25 * transformList.Count));
        ninjaTransform.gameObject.SetActive(true);

        ninjaTransform.Find("Ninja").GetComponent<Text>().text = "" + ninja.name;

        // The bars sit side by side along the row at x 110, 185, 255 and 335, one per skill, and
        // each is filled by that skill's ratio.
        UI_Bar bar1 = new UI_Bar(ninjaTransform, new Vector2(110, 0), new Vector2(60, 16), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillStealth.GetColor(), ninja.skillStealth.GetRatio());
        UI_Bar bar2 = new UI_Bar(ninjaTransform, new Vector2(185, 0), new Vector2(60, 16), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillAttack.GetColor(), ninja.skillAttack.GetRatio());
        UI_Bar bar3 = new UI_Bar(ninjaTransform, new Vector2(255, 0), new Vector2(60, 16), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillSupport.GetColor(), ninja.skillSupport.GetRatio());
        UI_Bar bar4 = new UI_Bar(ninjaTransform, new Vector2(335, 0), new Vector2(60, 16), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillAgility.GetColor(), ninja.skillAgility.GetRatio());

        ninjaTransform.GetComponent<Button_UI>().ClickFunc = delegate {
            
        };

        transformList.Add(ninjaTransform);
    }

    private void OnNewNinjaRecruit(object sender, EventArgs e) {
        // The new recruit arrives as the sender and is appended below the last row without a
        // rebuild.
        AddNinja(sender as Ninja);
    }

    private void OnRecruitNinja(object sender, EventArgs e) {
        // A full rebuild keeps the remaining rows evenly spaced at 25-unit steps after one ninja
        // leaves the list.
        SetupNinjaList();
    }

    private void OnExpiredNinjaRecruit(object sender, EventArgs e) {
        SetupNinjaList();
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);

        Ninja.OnNewNinjaRecruit -= OnNewNinjaRecruit;
        Ninja.OnRecruitNinja -= OnRecruitNinja;
        Ninja.OnExpiredNinjaRecruit -= OnExpiredNinjaRecruit;
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}
