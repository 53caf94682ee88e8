/*
 * Keeps the player's gold as one static balance in hundredths, printed as dollars and cents. It
 * saves and loads that balance with Unity's `JsonUtility` and raises change, add and remove
 * events. `CleanUp` clears both the balance and every subscriber.
 */
using System;
using CodeMonkey.Utils;
using UnityEngine;

/*
 * Bank Manager
 * */
namespace BattleRoyaleTycoon {
    public static class Bank {
        [Serializable]
        private struct SaveObject {
            public long goldAmount;
        }

        private static long goldAmount;

        public static event EventHandler OnGoldAmountChanged;
        public static event EventHandler OnGoldAmountAdded;
        public static event EventHandler OnGoldAmountRemoved;

        /// <summary>
        /// Subscribers are dropped too, so listeners must subscribe again after `Init`.
        /// </summary>
        public static void CleanUp() {
            OnGoldAmountChanged = null;
            OnGoldAmountAdded = null;
            OnGoldAmountRemoved = null;
            goldAmount = 0;
        }

        public static void Init() {
            CleanUp();
            // The starting balance is in hundredths: 5000000 shows as "$50000.00".
            goldAmount = 5000000;
        }

        /// <summary>
        /// `Load` overwrites the starting balance that `Init` set.
        /// </summary>
        public static void Init_Load(string save) {
            CleanUp();
            Init();
            Load(save);
        }

        private static SaveObject GetSaveObject() {
            return new SaveObject {
                goldAmount = goldAmount,
            };
        }

        public static String Save() {
            return JsonUtility.ToJson(GetSaveObject());
        }

        public static void Load(String saveJson) {
            SaveObject bankSaveObject = JsonUtility.FromJson<SaveObject>(saveJson);
            goldAmount = bankSaveObject.goldAmount;
        }

        public static void AddGoldAmount(GoldCost goldCost) {
            AddGoldAmount(goldCost.amount);
        }

        /// <summary>
        /// The added amount is passed as the event sender, boxed as an int.
        /// </summary>
        private static void AddGoldAmount(int amount) {
            goldAmount += amount;
            if (OnGoldAmountChanged != null) OnGoldAmountChanged(null, EventArgs.Empty);
            if (OnGoldAmountAdded != null) OnGoldAmountAdded(amount, EventArgs.Empty);
        }

        public static void RemoveGoldAmount(GoldCost goldCost) {
            RemoveGoldAmount(goldCost.amount);
        }

        /// <summary>
        /// There is no balance check here, so the amount may go below zero. `TrySpendGoldCost`
        /// checks first.
        /// </summary>
        private static void RemoveGoldAmount(int amount) {
            goldAmount -= amount;
            if (OnGoldAmountChanged != null) OnGoldAmountChanged(null, EventArgs.Empty);
            if (OnGoldAmountRemoved != null) OnGoldAmountRemoved(amount, EventArgs.Empty);
        }

        public static bool TrySpendGoldCost(GoldCost goldCost) {
            if (CanAffordGold(goldCost)) {
                RemoveGoldAmount(goldCost);
                return true;
            }
            return false;
        }

        public static bool CanAffordGold(GoldCost goldCost) {
            return CanAffordGold(goldCost.amount);
        }

        private static bool CanAffordGold(int amount) {
            return goldAmount >= amount;
        }

        public static long GetGoldAmount() {
            return goldAmount;
        }

        public static String GetGoldAmountString(bool withDollarSign = true) {
            return GetGoldAmountString(goldAmount, withDollarSign);
        }

        /// <summary>
        /// The value splits into whole units and a two-digit remainder: 12345 gives "$123.45", and
        /// 7 gives "$0.07".
        /// </summary>
        public static String GetGoldAmountString(long amount, bool withDollarSign = true) {
            string cost = string.Empty;
            if (withDollarSign) cost += "$";
            cost += Mathf.Floor(amount / 100F);
            cost += ".";
            cost += ((int)(amount - Mathf.Floor(amount / 100F) * 100F)).ToString("D2");
            return cost;
        }

        public static void ShowCost(GoldCost goldCost, System.Object caller) {
            BRT_Window_Info.ShowCost_Static(goldCost, caller);
        }

        public static void ShowCost(Func<GoldCost> getGoldCost, System.Object caller) {
            BRT_Window_Info.ShowCost_Static(getGoldCost, caller);
        }

        public static void HideCost(System.Object caller) {
            BRT_Window_Info.HideCost_Static(caller);
        }

        public static void RefreshCost() {
            BRT_Window_Info.RefreshCost_Static();
        }

    }
}
