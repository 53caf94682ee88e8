using UnityEngine;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A warning text under the UI canvas that hides itself after a time.
    /// </summary>
    public class Tooltip_UI_Warning : MonoBehaviour {

        private static Tooltip_UI_Warning instance;

        private string warningText;
        private float timer;
        private bool followMouse;

        /// <summary>
        /// With followMouse false the warning stays where the mouse was when it appeared.
        /// </summary>
        public static void ShowWarning(string warningText, float showTimer = 2f, bool followMouse = true) {
            if (instance == null) {
                instance = Tooltip_UI.CreateTooltipObject("Tooltip_UI_Warning").AddComponent<Tooltip_UI_Warning>();
            }
            instance.warningText = warningText;
            instance.timer = showTimer;
            instance.followMouse = followMouse;
            instance.gameObject.SetActive(true);
            instance.transform.SetAsLastSibling();
            Tooltip_UI.Refresh(instance.gameObject, warningText, Vector2.zero);
        }

        private void Update() {
            if (followMouse) {
                Tooltip_UI.Refresh(gameObject, warningText, Vector2.zero);
            }
            timer -= Time.unscaledDeltaTime;
            if (timer <= 0f) {
                gameObject.SetActive(false);
            }
        }
    }
}
