/*
 * A weapon-type picker. Show_Static stores the callback and raises the window. Awake wires a
 * button for each V_Item.Type that has a "<Type>Btn" child and skips the rest. A click hides the
 * window before calling the callback, so the callback can open the picker again with a new one.
 */
using System;
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// One button per weapon type, named after it ("PistolBtn"); a click hands the type on and
    /// closes the window.
    /// </summary>
    public class BRT_Window_PickWeaponType : MonoBehaviour {

        private static BRT_Window_PickWeaponType instance;

        private Action<V_Item.Type> onPickWeaponType;

        private void Awake() {
            instance = this;
            foreach (V_Item.Type itemType in (V_Item.Type[])Enum.GetValues(typeof(V_Item.Type))) {
                Transform btn = transform.Find(itemType + "Btn");
                if (btn != null) {
                    btn.GetComponent<Button_UI>().ClickFunc = () => {
                        Hide();
                        // The callback is the one from the latest Show_Static call.
                        onPickWeaponType(itemType);
                    };
                }
            }
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;
            Hide();
        }

        public static void Show_Static(Action<V_Item.Type> onPickWeaponType) {
            instance.onPickWeaponType = onPickWeaponType;
            instance.gameObject.SetActive(true);
            instance.transform.SetAsLastSibling();
        }

        private void Hide() {
            gameObject.SetActive(false);
        }
    }
}
