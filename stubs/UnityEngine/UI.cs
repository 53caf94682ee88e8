// Stand-in for Unity's UI: the Text, Image, RawImage, InputField and Canvas components keep their fields and draw nothing.
using System;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1f;

        private string[] Lines => m_Text.Split('\n');

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines) longest = Math.Max(longest, line.Length);
                // Estimates the width as half the font size per character of the longest line,
                // unlike Unity, which measures the glyphs of the assigned font.
                return longest * fontSize * 0.5f;
            }
        }

        public float preferredHeight
        {
            get
            {
                RectTransform rectTransform = GetComponent<RectTransform>();
                float width = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0f;
                int lineCount = 0;
                foreach (string line in Lines)
                {
                    float lineWidth = line.Length * fontSize * 0.5f;
                    // Wraps each line by that estimate against the RectTransform's width; Unity
                    // lays the text out with the font and breaks lines at word boundaries.
                    lineCount += width > 0f ? Math.Max(1, (int)Math.Ceiling(lineWidth / width)) : 1;
                }
                return lineCount * fontSize * lineSpacing;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced }

        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class InputField : Behaviour
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        private string m_Text = "";
        public OnValidateInput onValidateInput;
        public int characterLimit;
        public bool readOnly;
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (characterLimit > 0 && m_Text.Length > characterLimit) m_Text = m_Text.Substring(0, characterLimit);
            }
        }

        // Focusing selects the whole text (the engine's onFocusSelectAll), so typing replaces it and Backspace clears it.
        private bool allSelected;

        public void ActivateInputField()
        {
            isFocused = true;
            allSelected = true;
        }

        public void Select()
        {
            isFocused = true;
            allSelected = true;
        }

        private void Update()
        {
            if (readOnly || !isFocused || !Input.GetKeyDown(KeyCode.Backspace)) return;
            m_Text = allSelected || m_Text.Length == 0 ? "" : m_Text.Substring(0, m_Text.Length - 1);
            allSelected = false;
        }

        /// <summary>Typed characters as the host delivers them, each checked by onValidateInput and characterLimit.</summary>
        public void Append(string input)
        {
            if (readOnly) return;
            if (allSelected && input.Length > 0) m_Text = "";
            allSelected = false;
            foreach (char typed in input)
            {
                if (characterLimit > 0 && m_Text.Length >= characterLimit) return;
                char c = onValidateInput != null ? onValidateInput(m_Text, m_Text.Length, typed) : typed;
                if (c != '\0') m_Text += c;
            }
        }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text text = rect.GetComponent<Text>();
            // Only a Text component counts here, and any other object gives 0, unlike Unity, which
            // takes the preferred height from every layout element on the object.
            return text != null ? text.preferredHeight : 0f;
        }
    }

    public class Outline : Behaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, .5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }
}
