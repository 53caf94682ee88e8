/*
 * Opens a window offering up to four ninjas to recruit, each shown as a card with its name, four
 * skill bars and a live image of the ninja rendered by a camera object. Show_Instance rebuilds the
 * cards from the given list and passes the chosen ninja to the caller's callback. Hide_Instance
 * deactivates the window and destroys the camera objects created since the last hide. That
 * teardown is collected in OnHideInstanceFunc, and each show begins by hiding so it can clear what
 * the previous show built.
 */
using CodeMonkey.Utils;
using static NinjaTycoon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_RecruitNinja : MonoBehaviour {
    private static readonly string windowTypeName = typeof(V_Window_NinjaTycoon_RecruitNinja).ToString();

    private static V_Window_NinjaTycoon_RecruitNinja instance;

    /// <summary>
    /// Collects the DestroySelf call of each ninja camera object added by Show_Instance. It starts
    /// as the empty action so Hide_Instance can always invoke it.
    /// </summary>
    private Action OnHideInstanceFunc = MyUtils.EmptyAction;

    public static V_Window_NinjaTycoon_RecruitNinja GetInstance() {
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

        transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = delegate () {
            Hide_Instance();
        };

        Hide_Instance();
    }

    void OnChangeInput() {
        
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();

    }

    public void Show_Instance(List<Ninja> ninjaList, Action<Ninja> selectNinjaFunc) {
        // Destroys the previous show's camera objects before new ones are made and resets the
        // teardown delegate.
        Hide_Instance();
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_RecruitNinjaShow);

        transform.Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.RecruitNinja).ToUpper();


        Transform container = transform.Find("container");
        Transform copyNinja = container.Find("copy");
        copyNinja.gameObject.SetActive(false);

        // Passing "copy" keeps the template child out of the removal so it can still be cloned
        // below.
        MyUtils.DestroyChildren(container, new string[] { "copy" });

        // There is one fixed slot per list index in a two-by-two grid, so the list must hold at
        // most four ninjas. For example, index 3 lands at (140, -155), the lower right slot.
        Vector2[] ninjaPos = new Vector2[] {
            new Vector2(-130f, 0),
            new Vector2(140f, 0),
            new Vector2(-130, -155),
            new Vector2(140f, -155),
        };

        for (int i = 0; i < ninjaList.Count; i++) {
            Ninja ninja = ninjaList[i];

            Transform copyNinjaTransform = MyUtils.CloneTransform(copyNinja, container, "ninja", ninjaPos[i]);
            copyNinjaTransform.gameObject.SetActive(true);
            // The window hides before selectNinjaFunc runs, so the window and its camera objects
            // are already gone when the caller handles the choice. The ninja variable is declared
            // inside the loop, so each card captures its own ninja.
            copyNinjaTransform.GetComponent<Button_UI>().ClickFunc = delegate () {
                Hide_Instance();
                selectNinjaFunc(ninja);
            };
            copyNinjaTransform.GetComponent<Button_UI>().MouseOverOnceFunc = delegate () {
                copyNinjaTransform.Find("over_1").gameObject.SetActive(true);
                copyNinjaTransform.Find("over_2").gameObject.SetActive(true);
            };
            copyNinjaTransform.GetComponent<Button_UI>().MouseOutOnceFunc = delegate () {
                copyNinjaTransform.Find("over_1").gameObject.SetActive(false);
                copyNinjaTransform.Find("over_2").gameObject.SetActive(false);
            };

            copyNinjaTransform.Find("name").GetComponent<Text>().text = ninja.name;


            // The four bars are stacked 20 units apart (y 25, 5, -15, -35) on the card's bars
            // child. Each is filled by one skill's ratio and tinted with that skill's color over a
            // dark background.
            UI_Bar bar1 = new UI_Bar(copyNinjaTransform.Find("bars"), new Vector2(80, 25), new Vector2(115, 13), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillStealth.GetColor(), ninja.skillStealth.GetRatio(), new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
            UI_Bar bar2 = new UI_Bar(copyNinjaTransform.Find("bars"), new Vector2(80, 5), new Vector2(115, 13), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillAttack.GetColor(), ninja.skillAttack.GetRatio(), new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
            UI_Bar bar3 = new UI_Bar(copyNinjaTransform.Find("bars"), new Vector2(80, -15), new Vector2(115, 13), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillSupport.GetColor(), ninja.skillSupport.GetRatio(), new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
            UI_Bar bar4 = new UI_Bar(copyNinjaTransform.Find("bars"), new Vector2(80, -35), new Vector2(115, 13), MyUtils.GetColorFromString("3C3C3CFF"), ninja.skillAgility.GetColor(), ninja.skillAgility.GetRatio(), new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));

            // The tooltip text is supplied as a delegate, so the label is read from Localization
            // when the tooltip asks for it rather than fixed when the bar is created.
            MyUtils.AddTooltip(bar1, delegate () { return Localization.GetString(Localization.Key.SkillStealth); });
            MyUtils.AddTooltip(bar2, delegate () { return Localization.GetString(Localization.Key.SkillAttack); });
            MyUtils.AddTooltip(bar3, delegate () { return Localization.GetString(Localization.Key.SkillSupport); });
            MyUtils.AddTooltip(bar4, delegate () { return Localization.GetString(Localization.Key.SkillAgility); });

            // Each bar reuses the card's click handler, so clicking a bar selects the ninja just
            // as clicking the card does.
            bar1.gameObject.GetComponent<Button_UI>().ClickFunc = copyNinjaTransform.GetComponent<Button_UI>().ClickFunc;
            bar1.gameObject.GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
            bar2.gameObject.GetComponent<Button_UI>().ClickFunc = copyNinjaTransform.GetComponent<Button_UI>().ClickFunc;
            bar2.gameObject.GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
            bar3.gameObject.GetComponent<Button_UI>().ClickFunc = copyNinjaTransform.GetComponent<Button_UI>().ClickFunc;
            bar3.gameObject.GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;
            bar4.gameObject.GetComponent<Button_UI>().ClickFunc = copyNinjaTransform.GetComponent<Button_UI>().ClickFunc;
            bar4.gameObject.GetComponent<Button_UI>().triggerMouseOutFuncOnClick = true;


            V_Object ninjaObject = Ninja.CreateNinjaCameraObject(ninja);

            V_AnimationSystem.V_UnitAnimation unitAnimation = ninjaObject.GetLogic<V_AnimationSystem.V_UnitAnimation>();
            unitAnimation.PlayAnimForced(V_AnimationSystem.UnitAnim.GetUnitAnim("dBareHands_IdleDown"));

            // The unit camera renders the ninja into a render texture that the card's RawImage
            // then shows. It is registered as a related object of the ninja object.
            V_ObjectLogic_UnitCamera unitCamera = new V_ObjectLogic_UnitCamera(ninjaObject, unitAnimation, ninjaObject.GetLogic<V_IObjectTransform>().GetTransform(), new Vector3(0, 1.2f), 8, 128, 128);
            ninjaObject.AddRelatedObject(unitCamera);

            copyNinjaTransform.Find("image").gameObject.SetActive(true);
            copyNinjaTransform.Find("image").GetComponent<RawImage>().texture = unitCamera.renderTexture;

            // Queues this ninja object's destruction for the next Hide_Instance, whether that
            // comes from the close button, a card click or the next show.
            OnHideInstanceFunc += ninjaObject.DestroySelf;
        }

    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
        // Runs the queued DestroySelf calls, then resets the delegate to the empty action, so no
        // object is destroyed twice and the next show starts with an empty teardown list.
        OnHideInstanceFunc();
        OnHideInstanceFunc = MyUtils.EmptyAction;
    }

    public static void Show(List<Ninja> ninjaList, Action<Ninja> selectNinjaFunc) {
        Init();
        instance.Show_Instance(ninjaList, selectNinjaFunc);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}
