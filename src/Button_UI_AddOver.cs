/*
 * Shows the child named "Over" while the pointer is over this object's Button_UI and hides it when
 * the pointer leaves.
 */
using UnityEngine;

public class Button_UI_AddOver : MonoBehaviour {
    void Awake()
    {
        GameObject over = transform.Find("Over").gameObject;
        gameObject.GetComponent<CodeMonkey.Utils.Button_UI>().MouseOverOnceFunc += () => { over.SetActive(true); };
        gameObject.GetComponent<CodeMonkey.Utils.Button_UI>().MouseOutOnceFunc += () => { over.SetActive(false); };
    }
}
