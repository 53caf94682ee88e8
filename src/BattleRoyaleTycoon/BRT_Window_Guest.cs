/*
 * Shows one guest's name, happiness and five needs. Show_Static stores the guest and raises the
 * window, and Update rewrites the text every frame until the guest is destroyed, which hides the
 * window. Awake hides the window at start, so Update only runs after Show_Static has set a guest.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The clicked guest's happiness and needs, kept up to date while shown.
    /// </summary>
    public class BRT_Window_Guest : MonoBehaviour {

        private static BRT_Window_Guest instance;

        private Guest guest;

        private void Awake() {
            instance = this;
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;
            Hide();
        }

        private void Update() {
            // A destroyed guest closes the window before its fields are read.
            if (guest.IsDestroyed()) {
                Hide();
                return;
            }
            transform.Find("nameText").GetComponent<Text>().text = guest.name;
            transform.Find("text").GetComponent<Text>().text =
                "Happiness: " + guest.happiness.amount + "\n" +
                GetNeedText(guest.needs.hungerNeed) + GetNeedText(guest.needs.thirstNeed) + GetNeedText(guest.needs.bladderNeed) +
                GetNeedText(guest.needs.excitementNeed) + GetNeedText(guest.needs.energyNeed);
        }

        private static string GetNeedText(Guest.Need need) {
            return Guest.Need.GetText(need.type) + ": " + need.amount + "\n";
        }

        public static void Show_Static(Guest guest) {
            instance.guest = guest;
            instance.gameObject.SetActive(true);
            // Moving the window to the last sibling draws it above the other windows under the
            // same parent.
            instance.transform.SetAsLastSibling();
        }

        private void Hide() {
            gameObject.SetActive(false);
        }
    }
}
