/*
 * Shows a single-instance equipment picker. The static Show creates the window from a prefab on
 * first use, and Show_Instance counts the offered equips for tiers 1 to 3. It writes those counts
 * and the tier icons into named child objects, then wires each tier button to hand one equip to
 * the caller's SelectEquip callback. Every button hides the window after calling back. The None
 * button always passes NinjaTycoon.Equip.None, while a tier with no equips shows its Disabled
 * overlay and has its Button_UI turned off.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using System;
using UnityEngine.UI;

public class V_Window_NinjaTycoon_PickEquip : MonoBehaviour {

    private const string windowTypeName = "V_Window_NinjaTycoon_PickEquip";



    public static V_Window_NinjaTycoon_PickEquip GetInstance() {
        Init();
        return instance;
    }



    /// <summary>
    /// Creates the window once by loading the prefab at "V_Window/pf" plus the type name, parenting
    /// it under UICanvas.uiContainer and invoking Setup by reflection. Awake also calls Setup, but
    /// Awake does not run during Instantiate when the prefab is saved inactive, so the explicit
    /// call ensures instance is set before Init returns.
    /// </summary>
    private static void Init() {
        if (instance == null) {
            Type type = Type.GetType(windowTypeName);

            Transform windowTransform = Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + windowTypeName), UICanvas.uiContainer).transform;
            type.GetMethod("Setup").Invoke(windowTransform.GetComponent(type), null);
        }
    }



    private static V_Window_NinjaTycoon_PickEquip instance;



    private void Awake() {
        Setup();
    }

    /// <summary>
    /// Registers this object as the shared instance that Show, Hide and GetInstance use. Zeroing
    /// the position and size offsets makes the window match its anchors. Ending with Hide_Instance
    /// keeps the window closed until Show is called.
    /// </summary>
    public void Setup() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Action refreshUI = () => {
        };
        refreshUI();
        Localization.onChangeLanguage += refreshUI;

        Hide_Instance();
    }



    private void OnChangeInput() {
    }



    void Start() {
        InputHandler.onChangeInput += OnChangeInput;

        OnChangeInput();
    }



    public void Show_Instance(
        List<NinjaTycoon.Equip> equipList,
        Action<NinjaTycoon.Equip> SelectEquip,
        Sprite iconTier0,
        Sprite iconTier1,
        Sprite iconTier2,
        Sprite iconTier3
    ) {
        gameObject.SetActive(true);

        int countTier1 = 0;
        int countTier2 = 0;
        int countTier3 = 0;
        NinjaTycoon.Equip equipTier1 = null;
        NinjaTycoon.Equip equipTier2 = null;
        NinjaTycoon.Equip equipTier3 = null;
        // Only tiers 1, 2 and 3 are counted, and any other tier is skipped. Each tier keeps the
        // last matching equip in list order. For example, tiers [1, 3, 1] give countTier1 = 2 with
        // equipTier1 set to the third item, countTier3 = 1 and countTier2 = 0.
        foreach (NinjaTycoon.Equip equip in equipList) {
            switch (equip.GetTier()) {
                case 1:
                    equipTier1 = equip;
                    countTier1++;
                    break;
                case 2:
                    equipTier2 = equip;
                    countTier2++;
                    break;
                case 3:
                    equipTier3 = equip;
                    countTier3++;
                    break;
            }
        }

        transform.Find("Count_Tier1").GetComponent<Text>().text = countTier1 + "";
        transform.Find("Count_Tier2").GetComponent<Text>().text = countTier2 + "";
        transform.Find("Count_Tier3").GetComponent<Text>().text = countTier3 + "";

        transform.Find("None").Find("Sprite").GetComponent<Image>().sprite = iconTier0;
        transform.Find("Tier1").Find("Sprite").GetComponent<Image>().sprite = iconTier1;
        transform.Find("Tier2").Find("Sprite").GetComponent<Image>().sprite = iconTier2;
        transform.Find("Tier3").Find("Sprite").GetComponent<Image>().sprite = iconTier3;

        transform.Find("None").GetComponent<Button_UI>().ClickFunc = () => {
            SelectEquip(NinjaTycoon.Equip.None);
            Hide_Instance();
        };

        // With countTier1 == 0 the Disabled overlay shows and the button is switched off.
        // ClickFunc is replaced only when there is an equip to pass, so it never captures a null
        // equipTier1.
        transform.Find("Tier1").Find("Disabled").gameObject.SetActive(countTier1 == 0);
        transform.Find("Tier1").GetComponent<Button_UI>().enabled = countTier1 == 0 ? false : true;
        if (countTier1 > 0) {
            transform.Find("Tier1").GetComponent<Button_UI>().ClickFunc = () => {
                SelectEquip(equipTier1);
                Hide_Instance();
            };
        }

        transform.Find("Tier2").Find("Disabled").gameObject.SetActive(countTier2 == 0);
        transform.Find("Tier2").GetComponent<Button_UI>().enabled = countTier2 == 0 ? false : true;
        if (countTier2 > 0) {
            transform.Find("Tier2").GetComponent<Button_UI>().ClickFunc = () => {
                SelectEquip(equipTier2);
                Hide_Instance();
            };
        }

        transform.Find("Tier3").Find("Disabled").gameObject.SetActive(countTier3 == 0);
        transform.Find("Tier3").GetComponent<Button_UI>().enabled = countTier3 == 0 ? false : true;
        if (countTier3 > 0) {
            transform.Find("Tier3").GetComponent<Button_UI>().ClickFunc = () => {
                SelectEquip(equipTier3);
                Hide_Instance();
            };
        }
    }

    public void Hide_Instance() {
        gameObject.SetActive(false);
    }
    
    public static void Show(
        List<NinjaTycoon.Equip> equipList,
        Action<NinjaTycoon.Equip> SelectEquip,
        Sprite iconTier0,
        Sprite iconTier1,
        Sprite iconTier2,
        Sprite iconTier3
    ) {
        // Init runs first so that instance exists before Show_Instance is called; Hide does the
        // same.
        Init();
        instance.Show_Instance(equipList, SelectEquip, iconTier0, iconTier1, iconTier2, iconTier3);
    }

    public static void Hide() {
        Init();
        instance.Hide_Instance();
    }
}
