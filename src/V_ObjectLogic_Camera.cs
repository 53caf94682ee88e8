/*
 * Moves one orthographic main camera toward a follow point every frame and eases its orthographic
 * size toward a zoom target. The static setters act on the last constructed instance. HandleCamera
 * reads the follow point, using the override provider whenever it is non-null. It then steps the
 * camera part of the way across the remaining gap and copies the zoom to a switched-off child
 * effects camera. ShakeCamera adds a short random offset on top of that movement. A static flag
 * with two optional callbacks controls whether footstep sounds may play.
 */
using System;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

using V_Animation;

public class V_ObjectLogic_Camera : V_IObjectActiveLogic {
    
    /// <summary>
    /// Each constructor overwrites this field, so every static method needs a constructed instance
    /// and always acts on the newest one.
    /// </summary>
    private static V_ObjectLogic_Camera instance;
    
    private Camera mainCamera;
    private Camera effectsCamera;
    private Transform mainCameraTrans;
    private Transform effectsCameraTrans;
    
    /// <summary>
    /// HandleCamera eases the camera toward mainCameraOrthoTarget, and SetZoomReset restores it to
    /// this default.
    /// </summary>
    private float mainCameraDefaultOrthoTarget;
    private float mainCameraOrthoTarget;
    private float cameraMoveSpeedModifier;
    
    /// <summary>
    /// HandleCamera and TeleportCamera use the override while it is non-null and the base provider
    /// otherwise. The base provider starts out returning the world origin.
    /// </summary>
    private Func<Vector3> GetCameraFollowPosition;
    private Func<Vector3> GetCameraFollowPositionOverride;
    
    public static MyUtils.DelVoid footstepsSoundPauseFunc;
    public static MyUtils.DelVoid footstepsSoundResumeFunc;
    /// <summary>
    /// This flag is shared by all instances, reset to true by each constructor, and switched by
    /// FootstepsSoundPause and FootstepsSoundResume.
    /// </summary>
    private static bool b_CanPlayFootstepsSound;
    
    public V_ObjectLogic_Camera(Camera mainCamera) {
        instance = this;
        this.mainCamera = mainCamera;

        mainCameraTrans = mainCamera.transform;
        mainCameraDefaultOrthoTarget = 140f;
        mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;

        // The main camera must have a child named "EffectsCamera", or Find returns null and this
        // line throws. The child is switched off, and only its orthographic size is kept in step
        // afterwards.
        effectsCamera = mainCameraTrans.Find("EffectsCamera")
            .GetComponent<Camera>();
        effectsCameraTrans = mainCameraTrans.Find("EffectsCamera");
        effectsCameraTrans.gameObject.SetActive(false);

        cameraMoveSpeedModifier = 1f;

        GetCameraFollowPosition = () => Vector3.zero;
        
        b_CanPlayFootstepsSound = true;
    }

    /// <summary>
    /// The deltaTime argument is ignored because HandleCamera reads Time.unscaledDeltaTime, so the
    /// camera keeps following even when the time scale is zero.
    /// </summary>
    public void Update(float deltaTime) {
        HandleCamera();
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {}
    public void UpdateAsSuperLogicInactive(float deltaTime) {}
    

    public static void ShakeCamera(float intensity, float timer) {
        Vector3 lastCameraMovement = Vector3.zero;
        // Each tick removes the previous offset before adding the new one, so the shake never
        // leaves the camera displaced. Unscaled time lets it run while the game is paused, and the
        // lambda returns true once the timer is used up. Each offset has length intensity, except
        // when both random components are zero, because normalizing a zero vector gives zero.
        FunctionUpdater.Create(() => {
            timer -= Time.unscaledDeltaTime;
            Vector3 randomDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
            Vector3 cameraMovement = randomDir * intensity;
            instance.mainCameraTrans.position = instance.mainCameraTrans.position - lastCameraMovement + cameraMovement;
            lastCameraMovement = cameraMovement;
            if (timer <= 0f) return true; else return false;
        }, "CAMERA_SHAKE");
    }
    
    private void TeleportCamera_Instance() {
        Vector3 followPosition;
        if (GetCameraFollowPositionOverride != null) {
            followPosition = GetCameraFollowPositionOverride();
        } else {
            followPosition = GetCameraFollowPosition();
        }
        // The camera keeps its own z, so only x and y jump.
        followPosition.z = mainCameraTrans.position.z;
        mainCameraTrans.position = followPosition;
    }

    // Handles the Camera Follow Position
    private void HandleCamera() {
        Vector3 followPosition;
        if (GetCameraFollowPositionOverride != null) {
            followPosition = GetCameraFollowPositionOverride();
        } else {
            followPosition = GetCameraFollowPosition();
        }
        // Copying the camera's z makes the distance and direction below purely planar.
        followPosition.z = mainCameraTrans.position.z;

        // Handle Camera Acceleration and Decceleration
        Vector3 cameraDir = (followPosition - mainCameraTrans.position).normalized;
        float distance = Vector3.Distance(followPosition, mainCameraTrans.position);
        // The speed equals the gap, multiplied by 1.2 for each threshold it passes. A 50-unit gap
        // gives 60 units per second, and a 100-unit gap gives 100 × 1.2³ ≈ 172.8, so large gaps
        // close fast and the camera slows as it arrives.
        float cameraMoveSpeed = distance;
        
        if (distance > 30f)  cameraMoveSpeed *= 1.2f;
        if (distance > 60f)  cameraMoveSpeed *= 1.2f;
        if (distance > 90f)  cameraMoveSpeed *= 1.2f;

        cameraMoveSpeed *= cameraMoveSpeedModifier;

        float unscaledTime = Time.unscaledDeltaTime;
        // With this cap a single frame covers at most a tenth of the speed. For example, a 20-unit
        // gap at 0.016 s moves the camera 0.32 units.
        if (unscaledTime > .1f) unscaledTime = .1f;  // Avoid absurd large numbers when the game freezes for a few seconds

        // Handle Ortho Zoom
        float cameraOrthoDifference = mainCameraOrthoTarget - mainCamera.orthographicSize;
        // Zoom uses the same proportional easing: going from 100 toward 140 at 0.02 s adds 40 × 10
        // × 0.02 = 8, giving 108. The two clamps below stop the size from passing the target in
        // either direction.
        float cameraOrthographicSpeed = cameraOrthoDifference * 10f;
        mainCamera.orthographicSize += cameraOrthographicSpeed * unscaledTime;
        if (cameraOrthographicSpeed > 0 && mainCamera.orthographicSize > mainCameraOrthoTarget)
            mainCamera.orthographicSize = mainCameraOrthoTarget;
        if (cameraOrthographicSpeed < 0 && mainCamera.orthographicSize < mainCameraOrthoTarget)
            mainCamera.orthographicSize = mainCameraOrthoTarget;
        
        // The effects camera mirrors the main camera's size every frame, even while it is switched
        // off.
        effectsCamera.orthographicSize = mainCamera.orthographicSize;
        
        // A zero gap skips the move entirely.
        if (distance > 0) {

            Vector3 newCameraPosition = mainCameraTrans.position + cameraDir * cameraMoveSpeed * unscaledTime;
            
            // If same distance or will overshoot, overshot distance is less than the target distance
            float overshootDistance = Vector3.Distance(followPosition, mainCameraTrans.position);
            if (overshootDistance > distance) {
                // Overshooting, set to target
                mainCameraTrans.position = followPosition;
            }
            mainCameraTrans.position = newCameraPosition;
        }
    }
    
    private void HandleCameraBounds()
    {
    }

    /// <summary>
    /// Footstep playback is expected to check this flag before playing a sound.
    /// </summary>
    public static bool CanPlayFootstepsSound() {
        return b_CanPlayFootstepsSound;
    }

    public static void FootstepsSoundResume() {
        b_CanPlayFootstepsSound = true;
        if (footstepsSoundResumeFunc != null) footstepsSoundResumeFunc();
    }

    /// <summary>
    /// Pausing clears the flag before calling the optional pause callback; FootstepsSoundResume
    /// does the reverse.
    /// </summary>
    public static void FootstepsSoundPause() {
        b_CanPlayFootstepsSound = false;
        if (footstepsSoundPauseFunc != null) footstepsSoundPauseFunc();
    }

    public static void SetGetCameraFollowPosition(Func<Vector3> GetCameraFollowPosition) {
        instance.GetCameraFollowPosition = GetCameraFollowPosition;
    }
    
    /// <summary>
    /// Passing null hands control back to the base follow provider.
    /// </summary>
    public static void SetGetCameraFollowPositionOverride(Func<Vector3> GetCameraFollowPositionOverride) {
        instance.GetCameraFollowPositionOverride = GetCameraFollowPositionOverride;
    }
    
    /// <summary>
    /// This only sets the target; HandleCamera reaches it gradually.
    /// </summary>
    public static void SetZoom(float orthoTarget) {
        instance.mainCameraOrthoTarget = orthoTarget;
    }

    public static void SetZoomReset() {
        instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
    }

    public static void SetCameraMoveSpeedModifier(float cameraMoveSpeedModifier) {
        instance.cameraMoveSpeedModifier = cameraMoveSpeedModifier;
    }

    /// <summary>
    /// A target within 5 below the old default, or any target above it, counts as "at default" and
    /// moves to the new default. With a default of 140, a target of 138 or 200 follows the new
    /// value, while a target of 100 keeps its zoom.
    /// </summary>
    public static void SetDefaultOrthoTarget(float mainCameraDefaultOrthoTarget) {
        if (instance.mainCameraDefaultOrthoTarget - instance.mainCameraOrthoTarget < 5f) {
            // was at default, set to new default now
            instance.mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;
        }
        instance.mainCameraDefaultOrthoTarget = mainCameraDefaultOrthoTarget;
    }

    /// <summary>
    /// This snaps to the follow point without easing and leaves the zoom unchanged.
    /// </summary>
    public static void TeleportCamera() {
        instance.TeleportCamera_Instance();
    }

}
