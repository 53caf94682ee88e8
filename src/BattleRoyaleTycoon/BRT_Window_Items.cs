using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The park's item and transporter panel: buys a weapon (its transporters carry it to a
    /// warehouse), sells one back for half its price, and sets how many transporters the park
    /// keeps hired.
    /// </summary>
    public class BRT_Window_Items : MonoBehaviour {

        private static readonly V_Item.Type[] itemTypeArray = { V_Item.Type.Pistol, V_Item.Type.Shotgun, V_Item.Type.Rifle, V_Item.Type.Shotgun_2 };

        private void Awake() {
            foreach (V_Item.Type itemType in itemTypeArray) {
                Transform itemTransform = transform.Find(itemType.ToString());
                itemTransform.Find("buyBtn").GetComponent<Button_UI>().ClickFunc = () => Park.TryBuyItem(itemType);
                itemTransform.Find("buyBtn").GetComponent<Button_UI>().MouseOverOnceFunc = () => Bank.ShowCost(() => Park.Item.GetGoldCost(itemType), this);
                itemTransform.Find("buyBtn").GetComponent<Button_UI>().MouseOutOnceFunc = () => Bank.HideCost(this);
                itemTransform.Find("sellBtn").GetComponent<Button_UI>().ClickFunc = () => Park.TrySellItem(itemType);
            }
            Transform transporters = transform.Find("transporters");
            transporters.Find("increaseBtn").GetComponent<Button_UI>().ClickFunc = Park.IncreaseMinTransporterCount;
            transporters.Find("decreaseBtn").GetComponent<Button_UI>().ClickFunc = () => {
                if (Park.GetMinTransporterCount() > 0) Park.DecreaseMinTransporterCount();
            };
        }

        private void Update() {
            // The great shotgun is bought once its research is done.
            transform.Find("Shotgun_2").gameObject.SetActive(Research.IsUnlocked(Research.Type.Shotgun_Tier2));
            foreach (V_Item.Type itemType in itemTypeArray) {
                transform.Find(itemType.ToString()).Find("text").GetComponent<Text>().text = itemType + " " + Park.itemsHandler.GetItemCountOfType(itemType);
            }
            transform.Find("transporters").Find("text").GetComponent<Text>().text = TransportManager.GetWorkerAmount() + " / " + Park.GetMinTransporterCount();
        }
    }
}
