// Stand-in for the TextureScale helper: bilinear resampling of a texture's pixels, or of a pixel array.
using UnityEngine;

public static class TextureScale {
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight) {
        Color[] pixels = Bilinear(tex.GetPixels(), tex.width, tex.height, newWidth, newHeight);
        tex.Reinitialize(newWidth, newHeight);
        tex.SetPixels(pixels);
        tex.Apply();
    }

    /// <summary>Row-major pixels, bottom row first, as GetPixels gives them.</summary>
    public static Color[] Bilinear(Color[] pixels, int width, int height, int newWidth, int newHeight) {
        var result = new Color[newWidth * newHeight];
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
        for (int y = 0; y < newHeight; y++) {
            float fy = y * ratioY;
            int y0 = Mathf.FloorToInt(fy), y1 = Mathf.Min(y0 + 1, height - 1);
            for (int x = 0; x < newWidth; x++) {
                float fx = x * ratioX;
                int x0 = Mathf.FloorToInt(fx), x1 = Mathf.Min(x0 + 1, width - 1);
                Color bottom = Color.Lerp(pixels[y0 * width + x0], pixels[y0 * width + x1], fx - x0);
                Color top = Color.Lerp(pixels[y1 * width + x0], pixels[y1 * width + x1], fx - x0);
                result[y * newWidth + x] = Color.Lerp(bottom, top, fy - y0);
            }
        }
        return result;
    }
}
