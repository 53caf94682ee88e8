/*
 * Shows a congratulations window with an achievement text, confetti and a reward sound, then runs
 * a timed sequence in Update: pop-in at 0.6 s, confetti stops at 4 s, fade from 8 s, hide at 20 s.
 * Other code drives it through the static methods.
 */
#pragma warning disable 618, 612, 414, 168, 219
using UnityEngine;
using CodeMonkey.Utils;

namespace BattleRoyaleTycoon {
	public class BRT_Window_Congratulations : MonoBehaviour {

		/// <summary>
		/// Set in Awake; the static methods dereference it, so Awake must have run first.
		/// </summary>
		private static BRT_Window_Congratulations instance;

		private CanvasGroup canvasGroup;
		private float timer;
		private bool shouldShowBubble;
		private bool isConfettiSpawning;
		private UnityEngine.UI.Text achievementText;

		private void Awake() {
			instance = this;
			transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

			canvasGroup = transform.Find("container").GetComponent<CanvasGroup>();
			achievementText = transform.Find("container").Find("achievementText").GetComponent<UnityEngine.UI.Text>();

			Hide();
		}

		private void Update() {
			timer += Time.deltaTime;

			// Alpha stays 0 until 0.6 s, then the bubble tween plays once per Show.
			if (shouldShowBubble && timer >= 0.6f) {
				shouldShowBubble = false;
				canvasGroup.alpha = 1;
				MyUtils.LeanTweenBubble(transform.Find("container"));
			}

			if (isConfettiSpawning && timer >= 4f) {
				Window_Confetti.StopSpawning();
				isConfettiSpawning = false;
			}

			// Alpha drops by one per second from 8 s, reaching 0 near 9 s.
			if (timer >= (3+5)) {
				canvasGroup.alpha -= 1f * Time.deltaTime;
			}
			if (timer >= (3+5) + 12) {
				Window_Confetti.Hide_Static();
				Hide();
			}
		}

		private void Show(string achievementString) {
			gameObject.SetActive(true);
			// Drawn after its siblings, so it appears on top.
			transform.SetAsLastSibling();
			achievementText.text = achievementString;

			// Resetting the timer restarts the whole schedule, even if already visible.
			timer = 0f;
			isConfettiSpawning = true;
			canvasGroup.alpha = 0;
			shouldShowBubble = true;

			Window_Confetti.Show_Static();
			Sound_Manager.PlaySound(Sound_Manager.Sound.Reward);
		}
		private void Hide() {
			gameObject.SetActive(false);
		}


		public static void Show_Static(string achievementString) { 
			instance.Show(achievementString);
		}
		public static void Hide_Static() {
			instance.Hide();
		}

		public static bool IsVisible_Static() {
			return instance.gameObject.activeSelf;
		}

	}
	

}
