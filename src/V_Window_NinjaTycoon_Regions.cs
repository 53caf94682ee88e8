/*
 * Region list, kept as a singleton that is created on first use. Show opens it, hooks Refresh to
 * Regions.OnAnyNinjaListChanged and builds the rows. Each row shows the region type and its
 * secured slots out of the total. A click goes to TrySendNinja, which warns while
 * MapLevel.CanSecureNearbyRegions is false. Otherwise it offers the idle ninjas whose
 * specialization matches an open slot and sends the chosen one through SendNinjaToRegion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;
using static NinjaTycoon;

/// <summary>
/// The level's nearby regions with their secured slots. Once the clan leader is assassinated
/// (MapLevel.CanSecureNearbyRegions) a click on a region picks an idle ninja whose specialization
/// fits an open slot and sends it to secure the region.
/// </summary>
public class V_Window_NinjaTycoon_Regions : MonoBehaviour {

    private static V_Window_NinjaTycoon_Regions instance;

    private Transform container;
    private Transform copy;
    private List<Transform> rowList = new List<Transform>();

    private static void Init() {
        if (instance == null) {
            // Awake sets the instance and hides the window.
            Instantiate(Resource_Loader.Load<GameObject>("V_Window/pf" + nameof(V_Window_NinjaTycoon_Regions)), UICanvas.uiContainer);
        }
    }

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        container = transform.Find("container");
        copy = container.Find("copy");
        copy.gameObject.SetActive(false);
        Hide_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
        Regions.OnAnyNinjaListChanged += (object sender, EventArgs e) => Refresh();
        Refresh();
    }

    private void Refresh() {
        // The handler can outlive this window. Unity's == returns null for a destroyed object, so
        // the handler then stops before touching destroyed rows.
        if (this == null) return;
        foreach (Transform row in rowList) {
            Destroy(row.gameObject);
        }
        rowList.Clear();
        foreach (Regions.Single region in Regions.GetRegionList()) {
            Transform row = MyUtils.CloneTransform(copy, container, "" + region.type, new Vector2(0, -30 * rowList.Count));
            // Secured slots are the total minus the open ones. For example, 4 slots with 1 open
            // shows 3/4.
            int secured = region.GetNinjaSlots() - region.GetOpenSlotsNinjaSpecTypeList().Count;
            row.Find("name").GetComponent<Text>().text = "" + region.type;
            row.Find("slots").GetComponent<Text>().text = secured + "/" + region.GetNinjaSlots();
            row.GetComponent<Button_UI>().ClickFunc = () => TrySendNinja(region);
            rowList.Add(row);
        }
    }

    private void TrySendNinja(Regions.Single region) {
        if (!MapLevel.CanSecureNearbyRegions()) {
            Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.SecureAllRegions), 2f);
            return;
        }
        // Open slots are read at click time, so a slot filled since the last Refresh is not
        // matched. The list may be empty and is passed on as it is.
        List<Ninja> ninjaList = Ninja.GetNinjaListIdle().FindAll(ninja => region.GetOpenSlotsNinjaSpecTypeList().Contains(ninja.GetSpecialization()));
        // Picking a ninja calls SendNinjaToRegion with the region captured for this row.
        V_Window_NinjaTycoon_PopupNinjaList.Show(ninjaList, () => { }, (Ninja ninja) => SendNinjaToRegion(ninja, region));
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        Init();
        instance.Show_Instance();
    }
}
