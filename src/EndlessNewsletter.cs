using System;
using CodeMonkey.Utils;
using UnityEngine;

/// <summary>
/// The menu's newsletter button: it opens the signup page.
/// </summary>
public class EndlessNewsletter : MonoBehaviour {

    public event EventHandler OnNewsletterSignup;

    public string url;

    private void Awake() {
        transform.Find("SignupBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Application.OpenURL(url);
            OnNewsletterSignup?.Invoke(this, EventArgs.Empty);
        };
    }
}
