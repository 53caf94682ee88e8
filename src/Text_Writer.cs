using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types text into UI labels one character at a time, in real time so a paused game still types.
/// </summary>
public class Text_Writer : MonoBehaviour {

    private static Text_Writer instance;

    private readonly List<TextWriterSingle> writerList = new List<TextWriterSingle>();

    /// <summary>
    /// With invisibleCharacters the characters still to come are already in the label, fully
    /// transparent, so the text keeps its final layout while it is typed.
    /// </summary>
    public static void AddWriter(Text uiText, string text, float timePerCharacter, bool invisibleCharacters) {
        if (instance == null) {
            instance = new GameObject("Text_Writer", typeof(Text_Writer)).GetComponent<Text_Writer>();
        }
        instance.writerList.Add(new TextWriterSingle(uiText, text, timePerCharacter, invisibleCharacters));
    }

    public static void ClearWriter(Text uiText) {
        if (instance != null) {
            instance.writerList.RemoveAll(writer => writer.uiText == uiText);
        }
    }

    private void Update() {
        writerList.RemoveAll(writer => writer.Update());
    }

    private class TextWriterSingle {

        public readonly Text uiText;
        private readonly string text;
        private readonly float timePerCharacter;
        private readonly bool invisibleCharacters;
        private int characterIndex;
        private float timer;

        public TextWriterSingle(Text uiText, string text, float timePerCharacter, bool invisibleCharacters) {
            this.uiText = uiText;
            this.text = text;
            this.timePerCharacter = timePerCharacter;
            this.invisibleCharacters = invisibleCharacters;
        }

        /// <summary>
        /// Returns true once the whole text is written, or the label is gone.
        /// </summary>
        public bool Update() {
            if (uiText == null) return true;
            timer += Time.unscaledDeltaTime;
            while (timer >= timePerCharacter && characterIndex < text.Length) {
                timer -= timePerCharacter;
                characterIndex++;
            }
            string written = text.Substring(0, characterIndex);
            if (invisibleCharacters && characterIndex < text.Length) {
                written += "<color=#00000000>" + text.Substring(characterIndex) + "</color>";
            }
            uiText.text = written;
            return characterIndex >= text.Length;
        }
    }
}
