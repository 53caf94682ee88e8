using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The park assistant: greets the player with the first objective and shows each next one as
    /// it becomes active. Each message shows once; the park does not autosave while one is open.
    /// </summary>
    public class BRT_Window_Assistant : MonoBehaviour {

        public enum AssistantType {
            Welcome,
        }

        private static BRT_Window_Assistant instance;

        private List<AssistantType> shownTypeList = new List<AssistantType>();

        private void Awake() {
            instance = this;
            transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            transform.Find("closeBtn").GetComponent<Button_UI>().ClickFunc = Hide;
            Hide();
        }

        public static BRT_Window_Assistant GetInstance() {
            return instance;
        }

        public static void Show(AssistantType assistantType) {
            if (instance.shownTypeList.Contains(assistantType)) return;
            instance.shownTypeList.Add(assistantType);
            ShowActiveObjective(null, EventArgs.Empty);
        }

        /// <summary>
        /// Listens to BRT_ObjectiveSystem.OnChangedActiveObjective from the park's setup on.
        /// </summary>
        public static void ShowActiveObjective(object sender, EventArgs e) {
            instance.gameObject.SetActive(true);
            instance.transform.SetAsLastSibling();
            instance.transform.Find("text").GetComponent<Text>().text = Park.parkName + "\n" + BRT_ObjectiveSystem.GetActiveObjectiveTitle();
        }

        private void Hide() {
            gameObject.SetActive(false);
        }

        public static bool CanSave() {
            return !instance.gameObject.activeSelf;
        }

        [Serializable]
        private struct SaveObject {
            public List<AssistantType> shownTypeList;
        }

        public string Save() {
            return JsonUtility.ToJson(new SaveObject { shownTypeList = shownTypeList });
        }

        public void Load(string saveJson) {
            shownTypeList = JsonUtility.FromJson<SaveObject>(saveJson).shownTypeList;
        }
    }
}
