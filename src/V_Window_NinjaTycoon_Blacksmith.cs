/*
 * Crafting window, kept as a singleton that is created on first use. Each Show opens it with a
 * sound and rebuilds every row. Refresh walks every Equip.Type and skips None, tiers below 1 and
 * any type Equip.CanCraft rejects. It places one row for each remaining type, 30 units apart. A
 * row click goes to TryCraft, which checks the crafting limit, spends the cost, crafts the piece,
 * auto-equips and rebuilds the rows so the counts stay current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The blacksmith's crafting list: one row an equipment type of a researched tier, while the
/// village holds fewer than ten of it. A click pays the crafting cost, crafts the piece and hands
/// the free equipment to the ninjas it betters.
/// </summary>
public class V_Window_NinjaTycoon_Blacksmith : MonoBehaviour {

    private static V_Window_NinjaTycoon_Blacksmith instance;

    private Transform container;
    private Transform copy;
    /// <summary>
    /// Rows cloned by the last Refresh. Each Refresh destroys them before it builds new ones.
    /// </summary>
    private List<Transform> rowList = new List<Transform>();

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Blacksmith)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        container = transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide_Instance;
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound_Manager.Sound.UI_OpenWindow);
        Refresh();
    }

    private void Refresh() {
        foreach (Transform row in rowList) {
            Destroy(row.gameObject);
        }
        rowList.Clear();
        foreach (Equip.Type type in Enum.GetValues(typeof(Equip.Type))) {
            if (type == Equip.Type.None || Equip.TypeInfo.GetTypeInfo(type).tier < 1 || !Equip.CanCraft(type)) continue;
            // The offset uses rowList.Count, not the enum position, so skipped types leave no
            // gaps. For example, the third row shown sits at y = -60.
            Transform row = MyUtils.CloneTransform(copy, container, "" + type, new Vector2(0, -30 * rowList.Count));
            row.Find("name").GetComponent<Text>().text = Equip.TypeInfo.GetNameTierString(type);
            row.Find("cost").GetComponent<Text>().text = Equip.TypeInfo.GetCraftingCost(type).ToString();
            row.Find("count").GetComponent<Text>().text = "" + Equip.GetEquipAmountInVillage(type);
            row.GetComponent<Button_UI>().ClickFunc = () => TryCraft(type);
            rowList.Add(row);
        }
    }

    private void TryCraft(Equip.Type type) {
        // Checked before any spending, so a refused craft costs nothing and shows no warning.
        if (!Equip.CanCraftAnother(new List<Equip.Type>(), type)) return;
        // When TrySpendResource returns false, a two-second warning appears and nothing is
        // crafted.
        if (!TrySpendResource(Equip.TypeInfo.GetCraftingCost(type))) {
            Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford), 2f);
            return;
        }
        Equip.CraftEquip(type);
        // Runs after the piece is crafted so it can be handed out at once. Refresh then shows the
        // new village count.
        Equip.AutoEquipAllAvailable();
        Refresh();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }
}
