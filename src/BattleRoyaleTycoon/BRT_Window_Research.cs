using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
    /// <summary>
    /// The research window: a button per research type begins it when its earlier research is
    /// done and the bank pays its cost; the text shows the active research and its progress, which
    /// the Laboratory's workers move on every tick.
    /// </summary>
    public class BRT_Window_Research : MonoBehaviour {

        private void Awake() {
            foreach (Research.Type type in System.Enum.GetValues(typeof(Research.Type))) {
                Transform btn = transform.Find(type + "Btn");
                if (btn == null) continue;
                Button_UI button = btn.GetComponent<Button_UI>();
                button.ClickFunc = () => {
                    if (Research.HasActiveResearchActivity()) {
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.ActivelyDeveloping), 2f, false);
                    } else if (!Research.CanUnlock(type)) {
                        // Names the first earlier research that this one needs.
                        Tooltip_UI_Warning.ShowWarning(BRT_Localization.GetString(BRT_Localization.Key.ResearchResearchName, Research.TypeInfo.GetNameString(Research.TypeInfo.GetTypeInfo(type).requiredPreviousResearchTypeArr[0])), 2f, false);
                    } else if (!Research.TryBeginResearching(type)) {
                        Tooltip_UI_Warning.ShowWarning(Localization.GetString(Localization.Key.CannotAfford, Research.GetUnlockGoldCost(type).ToString()), 2f, false);
                    }
                };
                button.MouseOverOnceFunc = () => Bank.ShowCost(Research.GetUnlockGoldCost(type), this);
                button.MouseOutOnceFunc = () => Bank.HideCost(this);
            }
        }

        private void Update() {
            foreach (Research.Type type in System.Enum.GetValues(typeof(Research.Type))) {
                Transform btn = transform.Find(type + "Btn");
                if (btn != null) btn.gameObject.SetActive(!Research.IsUnlocked(type));
            }
            transform.Find("text").GetComponent<Text>().text = Research.HasActiveResearchActivity() ?
                Research.TypeInfo.GetNameString(Research.GetActiveResearchType()) + " " + Mathf.FloorToInt(Research.GetActiveResearchProgress() * 100f) + "%" :
                "";
        }
    }
}
