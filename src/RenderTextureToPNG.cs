/*
 * Copies the assigned render texture into a PNG through a static call. The call uses the component
 * that Awake recorded, so it only works after Awake has run.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the scene's render texture as RenderTexture.png in the data folder.
/// </summary>
public class RenderTextureToPNG : MonoBehaviour {

    private static RenderTextureToPNG instance;

    public RenderTexture renderTexture;

    private void Awake() {
        instance = this;
    }

    public static void SaveRenderTexture() {
        RenderTexture renderTexture = instance.renderTexture;
        Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height);
        // ReadPixels copies from the active render texture, so this one is made active just for
        // the read and then cleared.
        RenderTexture.active = renderTexture;
        texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        RenderTexture.active = null;
        texture.Apply();
        File.WriteAllBytes(Path.Combine(Application.dataPath, "RenderTexture.png"), texture.EncodeToPNG());
    }
}
