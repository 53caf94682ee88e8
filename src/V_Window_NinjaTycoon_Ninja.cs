/*
 * Shows a detail window for one ninja: four skill bars, four equipment slots, a camera view of the
 * ninja, and its name and state. The panel is a lazily created singleton. Static Show and Hide
 * call Init first, which instantiates the prefab under the UI container when no instance exists
 * and runs Setup on it. Setup builds the bars once and hides the window. Show_Instance then binds
 * the panel to one ninja by wiring click handlers and subscribing a refresh delegate to that
 * ninja's skill, state and equip events, keeping the matching unsubscription for the next call.
 */
using CodeMonkey.Utils;
using static NinjaTycoon;
using Rewired;
using Sound;
using System;
using UnityEngine;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_Ninja : MonoBehaviour
{
    private static readonly string windowTypeName = "V_Window_NinjaTycoon_Ninja";
    /// <summary>
    /// Assigned in Setup; Init creates the window only while this is null.
    /// </summary>
    private static V_Window_NinjaTycoon_Ninja instance;
    private Ninja.Skill.UIBarFull barSTE;
    private Ninja.Skill.UIBarFull barATK;
    private Ninja.Skill.UIBarFull barSUP;
    private Ninja.Skill.UIBarFull barAGI;
    /// <summary>
    /// Unsubscribes the refresh of the ninja shown last; null until the first Show_Instance, hence
    /// the null check before calling it.
    /// </summary>
    Action ClearEventCallbacks;

    public static V_Window_NinjaTycoon_Ninja GetInstance()
    {
        Init();
        return instance;
    }

    private static void Init()
    {
        if (instance == null)
        {
            // The type is resolved from its name so Setup can be invoked by reflection on the
            // component of the freshly instantiated prefab.
            Type windowType = Type.GetType(windowTypeName);
            Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load<GameObject>("V_Window/pfV_Window_NinjaTycoon_Ninja"), UICanvas.uiContainer).transform;
            windowType.GetMethod("Setup").Invoke(t.GetComponent(windowType), null);
        }
    }

    private void Awake()
    {
        Setup();
    }

    public void Setup()
    {
        instance = this;
        // Zero anchored position and zero size delta make the rect fill exactly the area given by
        // its anchors.
        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Action refreshText = delegate
{
};
        refreshText();
        Localization.onChangeLanguage += refreshText;
        this.transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = delegate { Hide_Instance(); };

        // The bars stack downward under "bars" in 22-unit steps: rows 0 to 3 get y offsets 0, -22,
        // -44 and -66, each bar 90 by 16.
        this.barSTE = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Stealth, this.transform.Find("bars"), new Vector2(0, 0 * -22), new Vector2(90f, 16f));
        this.barATK = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Attack, this.transform.Find("bars"), new Vector2(0, 1 * -22), new Vector2(90f, 16f));
        this.barSUP = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Support, this.transform.Find("bars"), new Vector2(0, 2 * -22), new Vector2(90f, 16f));
        this.barAGI = Ninja.Skill.BuildUIBarFull(Ninja.Skill.Type.Agility, this.transform.Find("bars"), new Vector2(0, 3 * -22), new Vector2(90f, 16f));

        barSTE.AddOutline(new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
        barATK.AddOutline(new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
        barSUP.AddOutline(new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));
        barAGI.AddOutline(new UI_Bar.Outline(2, MyUtils.GetColorFromString("271B11")));

        // Tooltip text is supplied through a callback instead of a fixed string, so it comes from
        // Localization in whatever language is active when the callback runs.
        this.barSTE.AddTooltip(() => { return Localization.GetString(Localization.Key.SkillStealth); });
        this.barATK.AddTooltip(() => { return Localization.GetString(Localization.Key.SkillAttack); });
        this.barSUP.AddTooltip(() => { return Localization.GetString(Localization.Key.SkillSupport); });
        this.barAGI.AddTooltip(() => { return Localization.GetString(Localization.Key.SkillAgility); });

        // Setup leaves the window hidden; only Show_Instance makes it visible.
        Hide_Instance();
    }

    private void OnChangeInput()
    {
        
    }

    private void Start()
    {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    public void Show_Instance(Ninja ninja)
    {
        Hide_Instance();
        this.gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.Window_Open);
        // Removes the refresh delegate of the previously shown ninja, so that ninja's events no
        // longer rewrite this panel once another ninja is shown.
        if (ClearEventCallbacks != null) ClearEventCallbacks();

        transform.Find("Label").GetComponent<Text>().text= Localization.GetString(Localization.Key.Ninja).ToUpper();

        V_Object v_obj = ninja.iNinja.GetLogicNinja().GetParentObject();
        // Displays the target texture of the camera found under the ninja's "NinjaCamera" child
        // transform.
        transform.Find("rawImage").GetComponent<RawImage>().texture = v_obj.GetLogic<V_IObjectTransform>().GetTransform().Find("NinjaCamera").GetComponent<Camera>().targetTexture;

        Action refreshEquip = delegate
        {
            // A tier of 0 shows the skill's tier-0 sprite from Equip.Type; any other tier shows
            // the equipped item's own sprite.
            this.transform.Find("equip").Find("equipStealth").GetComponent <Image>().sprite = (ninja.GetEquip(Ninja.Skill.Type.Stealth)).GetTier() == 0 ? Equip.GetSprite(Equip.Type.STE_0) : ninja.GetEquip(Ninja.Skill.Type.Stealth).GetSprite();
            this.transform.Find("equip").Find("equipAttack").GetComponent<Image>().sprite = (ninja.GetEquip(Ninja.Skill.Type.Attack)).GetTier() == 0 ? Equip.GetSprite(Equip.Type.ATK_0) : ninja.GetEquip(Ninja.Skill.Type.Attack).GetSprite();
            this.transform.Find("equip").Find("equipSupport").GetComponent<Image>().sprite = (ninja.GetEquip(Ninja.Skill.Type.Support)).GetTier() == 0 ? Equip.GetSprite(Equip.Type.SUP_0) : ninja.GetEquip(Ninja.Skill.Type.Support).GetSprite();
            this.transform.Find("equip").Find("equipAgility").GetComponent<Image>().sprite = (ninja.GetEquip(Ninja.Skill.Type.Agility)).GetTier() == 0 ? Equip.GetSprite(Equip.Type.AGI_0) : ninja.GetEquip(Ninja.Skill.Type.Agility).GetSprite();
        };

        // A click on an equipment slot picks the slot's equipment among the free pieces.
        foreach (Ninja.Skill.Type skillType in new[] { Ninja.Skill.Type.Stealth, Ninja.Skill.Type.Attack, Ninja.Skill.Type.Support, Ninja.Skill.Type.Agility }) {
            // Indexed by equipment tier, so tiers must fall in 0 to 3; each Equip.Type except None
            // that belongs to this skill fills its tier slot, and tiers with no type stay null.
            Sprite[] tierSpriteArr = new Sprite[4];
            foreach (Equip.Type equipType in Enum.GetValues(typeof(Equip.Type))) {
                if (equipType != Equip.Type.None && Equip.TypeInfo.GetTypeInfo(equipType).skillType == skillType) tierSpriteArr[Equip.TypeInfo.GetTypeInfo(equipType).tier] = Equip.GetSprite(equipType);
            }
            // The slot object is found by "equip" plus the enum name, for example "equipStealth"
            // for Stealth; the picked equipment is handed to ninja.SetEquip for this skill.
            this.transform.Find("equip").Find("equip" + skillType).GetComponent<Button_UI>().ClickFunc = () => {
                V_Window_NinjaTycoon_PickEquip.Show(Equip.GetAvailableEquipList(skillType), (Equip equip) => ninja.SetEquip(skillType, equip), tierSpriteArr[0], tierSpriteArr[1], tierSpriteArr[2], tierSpriteArr[3]);
            };
        }

        transform.Find("border").GetComponent<Button_UI>().ClickFunc = delegate 
        {
            V_ObjectLogic_Camera_ManualMovement.SetCameraFollowPosition(ninja.iNinja.GetLogicNinja().GetParentObject().GetPosition());
            // Clicking the border centres the camera on the ninja's current position and sets the
            // orthographic zoom to 70.
            V_ObjectLogic_Camera_ManualMovement.SetZoomOrtho_Static(70);
        };

        
        EventHandler refresh = delegate
        {
            this.barSTE.SetSize(ninja.skillStealth);
            this.barATK.SetSize(ninja.skillAttack);
            this.barSUP.SetSize(ninja.skillSupport);
            this.barAGI.SetSize(ninja.skillAgility);
            this.transform.Find("name").GetComponent<Text>().text = ninja.name;
            this.transform.Find("state").GetComponent<Text>().text = ninja.GetStateString();

            refreshEquip();
        };
        // Called once directly so the panel is filled before any ninja event fires.
        refresh(null, EventArgs.Empty);

        ninja.OnSkillTrainingIncrease += refresh;
        ninja.OnStateChange += refresh;
        ninja.OnEquipChange += refresh;

        // Captures this ninja and this exact refresh instance; removing any other delegate
        // instance would leave these subscriptions in place.
        ClearEventCallbacks = delegate ()
        {
            ninja.OnSkillTrainingIncrease -= refresh;
            ninja.OnStateChange -= refresh;
            ninja.OnEquipChange -= refresh;
        };
    }

    public void Hide_Instance()
    {
        this.gameObject.SetActive(false);
    }

    public static void Show(Ninja ninja)
    {
        Init();
        instance.Show_Instance(ninja);
    }

    public static void Hide()
    {
        Init();
        instance.Hide_Instance();
    }
}
