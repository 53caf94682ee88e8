using UnityEngine;

namespace CodeMonkey {

    /// <summary>
    /// The framework's own art, made on first access: s_White is a white sprite one unit square.
    /// </summary>
    public class Assets : MonoBehaviour {

        private static Assets _i;
        public static Assets i {
            get {
                if (_i == null) _i = new GameObject("CodeMonkeyAssets").AddComponent<Assets>();
                return _i;
            }
        }

        public Sprite s_White;

        private void Awake() {
            Texture2D texture = new Texture2D(1, 1);
            texture.SetPixel(0, 0, Color.white);
            texture.Apply();
            s_White = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(.5f, .5f), 1f);
        }
    }
}
