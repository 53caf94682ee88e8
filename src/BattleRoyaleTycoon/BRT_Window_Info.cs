/*
 * The park info bar. Update redraws the date, gold and guest count every frame, and a cost panel
 * shows a price read through a getter function. The price belongs to the caller object that showed
 * it: ShowCost_Static replaces the getter and the caller, HideCost_Static ignores any other
 * caller, and RefreshCost_Static re-reads the price and recolours it by whether the bank can pay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The park bar: name, date, gold and guests, and the price of what the mouse is over. Only
    /// the caller that showed a price can hide it.
    /// </summary>
    public class BRT_Window_Info : MonoBehaviour {

        private static BRT_Window_Info instance;

        /// <summary>
        /// Re-read on each refresh, so a price that changes stays current while it is shown.
        /// </summary>
        private Func<GoldCost> getGoldCost;
        /// <summary>
        /// The owner of the shown price. Null means no price is shown.
        /// </summary>
        private object costCaller;

        private void Awake() {
            instance = this;
            transform.Find("cost").gameObject.SetActive(false);
        }

        private void Update() {
            transform.Find("dateText").GetComponent<Text>().text = Clock.GetMonthString() + " " + Clock.GetYear();
            transform.Find("goldText").GetComponent<Text>().text = Bank.GetGoldAmountString(true);
            transform.Find("guestsText").GetComponent<Text>().text = "" + Guest.GetGuestAmount();
        }

        public static void SetParkName(string parkName) {
            instance.transform.Find("parkNameText").GetComponent<Text>().text = parkName;
        }

        public static void ShowCost_Static(GoldCost goldCost, object caller) {
            // A fixed price becomes a getter that always returns it.
            ShowCost_Static(() => goldCost, caller);
        }

        public static void ShowCost_Static(Func<GoldCost> getGoldCost, object caller) {
            instance.getGoldCost = getGoldCost;
            instance.costCaller = caller;
            instance.transform.Find("cost").gameObject.SetActive(true);
            RefreshCost_Static();
        }

        public static void HideCost_Static(object caller) {
            // Compared by reference: a window that hides after another has taken over the panel
            // leaves the other's price shown.
            if (caller != instance.costCaller) return;
            instance.costCaller = null;
            instance.transform.Find("cost").gameObject.SetActive(false);
        }

        /// <summary>
        /// Red when the bank cannot pay the shown price.
        /// </summary>
        public static void RefreshCost_Static() {
            // Without a caller, nothing is shown and the old getter is not called.
            if (instance.costCaller == null) return;
            GoldCost goldCost = instance.getGoldCost();
            Text costText = instance.transform.Find("cost").Find("text").GetComponent<Text>();
            costText.text = goldCost.ToString();
            costText.color = Bank.CanAffordGold(goldCost) ? Color.white : Color.red;
        }
    }
}
