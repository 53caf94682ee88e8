/*
 * Creates an orthographic camera as a child of a given transform and renders into its own
 * RenderTexture with a transparent background. This makes what sits at the camera's position
 * available as a texture. The constructor keeps the camera on the instance and exposes
 * renderTexture and unitAnimation publicly. The static AddCamera builds the same setup without an
 * instance and returns only the camera; its targetTexture holds the texture. DestroyParentObject
 * forwards to the owning V_Object.
 */
using UnityEngine;
using V_AnimationSystem;

public class V_ObjectLogic_UnitCamera {

    private V_Object parentObject;
    private GameObject gameObject;
    private Transform transform;
    private Camera camera;

    public V_UnitAnimation unitAnimation;
    public RenderTexture renderTexture;

    public V_ObjectLogic_UnitCamera(V_Object parentObject, V_UnitAnimation unitAnimation, Transform parentTransform, Vector3 offset, float orthographicSize, int renderTextureWidth, int renderTextureHeight) {
        this.parentObject = parentObject;
        this.unitAnimation = unitAnimation;
        gameObject = new GameObject("Camera");
        transform = gameObject.transform;
        transform.parent = parentTransform;
        transform.localPosition = offset;

        // The 24-bit depth buffer and ARGB32 format keep an alpha channel, so the transparent
        // clear colour survives in the texture.
        renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 24, RenderTextureFormat.ARGB32);
        // 8x antialiasing, mipmaps and bilinear filtering smooth the texture's edges and scaling
        // when it is drawn at a different size.
        renderTexture.antiAliasing = 8;
        renderTexture.useMipMap = true;
        renderTexture.filterMode = FilterMode.Bilinear;

        camera = gameObject.AddComponent<Camera>();
        camera.targetTexture = renderTexture;
        camera.orthographic = true;
        camera.orthographicSize = orthographicSize;
        // The clip range from 0 to 0.01 renders only objects in a very thin slice in front of the
        // camera, so the offset must place the camera at the depth of what it should capture.
        camera.nearClipPlane = 0f;
        camera.farClipPlane = .01f;
        // The negative depth orders this camera before cameras with a higher depth value; because
        // it has a targetTexture, its output goes to the texture rather than the screen.
        camera.depth = -5f;
        // Clearing to fully transparent black each frame means only rendered pixels carry alpha in
        // the texture.
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = new Color(0, 0, 0, 0);
    }

    public void DestroyParentObject() {
        parentObject.DestroySelf();
    }

    public static Camera AddCamera(Transform parentTransform, Vector3 localPosition, float orthographicSize, int renderTextureWidth, int renderTextureHeight) {
        GameObject gameObject = new GameObject("Camera");
        Transform transform = gameObject.transform;
        transform.parent = parentTransform;
        transform.localPosition = localPosition;

        // The texture is not returned directly; callers reach it through the returned camera's
        // targetTexture.
        RenderTexture renderTexture = new RenderTexture(renderTextureWidth, renderTextureHeight, 24, RenderTextureFormat.ARGB32);
        renderTexture.antiAliasing = 8;
        renderTexture.useMipMap = true;
        renderTexture.filterMode = FilterMode.Bilinear;

        Camera camera = gameObject.AddComponent<Camera>();
        camera.targetTexture = renderTexture;
        camera.orthographic = true;
        camera.orthographicSize = orthographicSize;
        camera.nearClipPlane = 0f;
        camera.farClipPlane = .01f;
        camera.depth = -5f;
        camera.clearFlags = CameraClearFlags.SolidColor;
        camera.backgroundColor = new Color(0, 0, 0, 0);

        return camera;
    }

}
