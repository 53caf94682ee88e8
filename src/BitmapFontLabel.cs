using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of text drawn as one sprite per letter, centred on the label. The font's letters have no
/// art here: each letter is a blank sprite named after it.
/// </summary>
public class BitmapFontLabel : MonoBehaviour {

    private static readonly Dictionary<char, Sprite> letterSpriteDic = new Dictionary<char, Sprite>();

    private readonly List<SpriteRenderer> letterList = new List<SpriteRenderer>();
    private Color color = Color.white;
    private float scale = 1f;

    public void SetText(string text) {
        foreach (SpriteRenderer letter in letterList) {
            Destroy(letter.gameObject);
        }
        letterList.Clear();
        foreach (char c in text) {
            SpriteRenderer letter = new GameObject(c.ToString(), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            letter.transform.SetParent(transform, false);
            letter.sprite = GetLetterSprite(c);
            letter.color = color;
            letterList.Add(letter);
        }
        Layout();
    }

    public void SetColor(Color color) {
        this.color = color;
        foreach (SpriteRenderer letter in letterList) {
            letter.color = color;
        }
    }

    /// <summary>
    /// Each letter is scale units wide and high.
    /// </summary>
    public void SetScale(float scale) {
        this.scale = scale;
        Layout();
    }

    public Transform GetLeftmostLetter() {
        return letterList.Count > 0 ? letterList[0].transform : null;
    }

    public Transform GetRightmostLetter() {
        return letterList.Count > 0 ? letterList[letterList.Count - 1].transform : null;
    }

    private void Layout() {
        for (int i = 0; i < letterList.Count; i++) {
            letterList[i].transform.localPosition = new Vector3((i - (letterList.Count - 1) * .5f) * scale, 0);
            letterList[i].transform.localScale = Vector3.one * scale;
        }
    }

    private static Sprite GetLetterSprite(char c) {
        if (!letterSpriteDic.TryGetValue(c, out Sprite sprite)) {
            sprite = BlankArt.Sprite(c.ToString());
            letterSpriteDic[c] = sprite;
        }
        return sprite;
    }
}
