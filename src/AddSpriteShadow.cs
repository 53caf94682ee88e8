using UnityEngine;

/// <summary>
/// Gives its sprite a dark see-through copy, drawn just behind it and a little below, as a shadow.
/// </summary>
public class AddSpriteShadow : MonoBehaviour {

    private void Start() {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        SpriteRenderer shadow = new GameObject("Shadow", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        shadow.transform.SetParent(transform, false);
        shadow.transform.localPosition = new Vector3(.3f, -.3f);
        shadow.sprite = spriteRenderer.sprite;
        shadow.color = new Color(0, 0, 0, .3f);
        shadow.sortingOrder = spriteRenderer.sortingOrder - 1;
    }
}
