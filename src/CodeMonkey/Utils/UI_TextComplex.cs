/*
 * Splits the text on iconChar and builds one child per piece, each a Text or an Image. Place puts
 * each piece directly after the previous one, so the running totalWidth gives both the next
 * position and GetTotalWidth's result. Text pieces are kept in textList so AddTextOutline can
 * reach them later; icons are not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CodeMonkey.Utils {

    /// <summary>
    /// A line of UI text with icons inline. In the text, iconChar followed by a digit stands for
    /// the icon at that index of iconArr; pieces are laid out left to right from x = 0.
    /// </summary>
    public class UI_TextComplex {

        public class Icon {
            public Sprite sprite;
            public Vector2 size;
            public Color color;

            public Icon(Sprite sprite, Vector2 size, Color? color = null) {
                this.sprite = sprite;
                this.size = size;
                this.color = color ?? Color.white;
            }
        }

        public GameObject gameObject;
        private Transform transform;
        private List<Text> textList;
        private int fontSize;
        private Font font;
        private float totalWidth;

        public UI_TextComplex(Transform parent, Vector2 anchoredPosition, int fontSize, char iconChar, string text, Icon[] iconArr, Font font) {
            this.fontSize = fontSize;
            this.font = font;
            textList = new List<Text>();
            gameObject = new GameObject("UI_TextComplex", typeof(RectTransform));
            transform = gameObject.transform;
            transform.SetParent(parent, false);
            gameObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;

            // Example with iconChar '#': "Gold: #0 and #1!" splits into "Gold: ", "0 and " and
            // "1!". This gives the text "Gold: ", icon 0, the text " and ", icon 1 and the text
            // "!".
            string[] pieces = text.Split(iconChar);
            AddText(pieces[0]);
            for (int i = 1; i < pieces.Length; i++) {
                string piece = pieces[i];
                // An empty piece, produced by two iconChar in a row or one at the end, adds
                // nothing.
                if (piece.Length == 0) continue;
                // Only one digit is read, so at most ten icons can be addressed. A character that
                // gives an index outside iconArr throws.
                AddIcon(iconArr[piece[0] - '0']);
                AddText(piece.Substring(1));
            }
        }

        private void AddText(string text) {
            if (text.Length == 0) return;
            Text textComponent = CreatePiece("Text", typeof(Text)).GetComponent<Text>();
            textComponent.font = font;
            textComponent.fontSize = fontSize;
            textComponent.horizontalOverflow = HorizontalWrapMode.Overflow;
            textComponent.verticalOverflow = VerticalWrapMode.Overflow;
            textComponent.alignment = TextAnchor.MiddleLeft;
            textComponent.text = text;
            // A text piece is as wide as its preferred width and as tall as fontSize.
            Place(textComponent.GetComponent<RectTransform>(), new Vector2(textComponent.preferredWidth, fontSize));
            textList.Add(textComponent);
        }

        private void AddIcon(Icon icon) {
            Image image = CreatePiece("Icon", typeof(Image)).GetComponent<Image>();
            image.sprite = icon.sprite;
            image.color = icon.color;
            Place(image.GetComponent<RectTransform>(), icon.size);
        }

        private GameObject CreatePiece(string name, System.Type component) {
            GameObject pieceGameObject = new GameObject(name, typeof(RectTransform), component);
            pieceGameObject.transform.SetParent(transform, false);
            return pieceGameObject;
        }

        private void Place(RectTransform rectTransform, Vector2 size) {
            rectTransform.sizeDelta = size;
            // Pieces are centred on their own position, hence the half-width. Example: a 60-wide
            // text sits at x = 30 and leaves totalWidth at 60, then a 20-wide icon sits at 70 and
            // leaves 80.
            rectTransform.anchoredPosition = new Vector2(totalWidth + size.x / 2f, 0);
            totalWidth += size.x;
        }

        public float GetTotalWidth() {
            return totalWidth;
        }

        public void AddTextOutline(Color color, float size) {
            // Each call adds another Outline component to every text piece.
            foreach (Text text in textList) {
                Outline outline = text.gameObject.AddComponent<Outline>();
                outline.effectColor = color;
                outline.effectDistance = new Vector2(size, -size);
            }
        }
    }
}
