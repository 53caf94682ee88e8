/*
 * Works like the orthographic follow camera, except that zoom eases the camera's z position toward
 * a target instead of changing orthographic size. The static setters act on the last constructed
 * instance. Ortho-style values are converted to z by multiplying by -0.45, so callers can keep
 * passing orthographic sizes. Each frame HandleCamera first eases z and then moves x and y toward
 * the follow point, which the override supplies while it is non-null. Shaking and footstep gating
 * work the same way as in the orthographic version.
 */
using System;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

using V_Animation;

public class V_ObjectLogic_Camera_Fov : V_IObjectActiveLogic {

    /// <summary>
    /// Each constructor replaces this field, and every static method dereferences it.
    /// </summary>
    private static V_ObjectLogic_Camera_Fov instance;

    private Camera mainCamera;
    private Camera effectsCamera;
    private Transform mainCameraTrans;
    private Transform effectsCameraTrans;

    /// <summary>
    /// HandleCamera eases the camera's z toward mainCameraZTarget, and SetZoomReset restores it to
    /// this default.
    /// </summary>
    private float mainCameraDefaultZTarget;
    private float mainCameraZTarget;
    private float cameraMoveSpeedModifier;

    /// <summary>
    /// Whenever the override is non-null it takes precedence over the base provider, which starts
    /// out returning the origin.
    /// </summary>
    private Func<Vector3> GetCameraFollowPosition;
    private Func<Vector3> GetCameraFollowPositionOverride;

    public static MyUtils.DelVoid footstepsSoundPauseFunc;
    public static MyUtils.DelVoid footstepsSoundResumeFunc;
    private static bool b_CanPlayFootstepsSound;

    public V_ObjectLogic_Camera_Fov(Camera mainCamera) {
        instance = this;
        this.mainCamera = mainCamera;

        mainCameraTrans = mainCamera.transform;
        // Under the -0.45 conversion, -60 corresponds to an orthographic size of about 133.
        mainCameraDefaultZTarget = -60f;
        mainCameraZTarget = mainCameraDefaultZTarget;

        effectsCamera = mainCameraTrans.Find("EffectsCamera")
            .GetComponent<Camera>();
        effectsCameraTrans = mainCameraTrans.Find("EffectsCamera");
        effectsCameraTrans.gameObject.SetActive(false);

        cameraMoveSpeedModifier = 1f;

        GetCameraFollowPosition = () => Vector3.zero;

        b_CanPlayFootstepsSound = true;
    }

    /// <summary>
    /// The deltaTime argument is ignored; HandleCamera uses unscaled time, so following and zoom
    /// continue while the game is paused.
    /// </summary>
    public void Update(float deltaTime) {
        HandleCamera();
    }

    public void UpdateAsSuperLogicActive(float deltaTime) { }
    public void UpdateAsSuperLogicInactive(float deltaTime) { }


    /// <summary>
    /// The timer defaults to 0.1 s. Offsets have no z component, so the shake leaves the zoom
    /// untouched, and each tick removes the previous offset before adding the new one.
    /// </summary>
    public static void ShakeCamera(float intensity, float timer = .1f) {
        Vector3 lastCameraMovement = Vector3.zero;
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
        // Only x and y jump, so the current zoom depth is kept.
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
        // Copying the camera's z makes the distance and direction planar.
        followPosition.z = mainCameraTrans.position.z;

        // Handle Camera Acceleration and Decceleration
        Vector3 cameraDir = (followPosition - mainCameraTrans.position).normalized;
        float distance = Vector3.Distance(followPosition, mainCameraTrans.position);
        float cameraMoveSpeed = distance;

        // As an example, a 40-unit gap passes one threshold and moves at 48 units per second.
        if (distance > 30f) cameraMoveSpeed *= 1.2f;
        if (distance > 60f) cameraMoveSpeed *= 1.2f;
        if (distance > 90f) cameraMoveSpeed *= 1.2f;

        cameraMoveSpeed *= cameraMoveSpeedModifier;

        float unscaledTime = Time.unscaledDeltaTime;
        if (unscaledTime > .1f) unscaledTime = .1f;  // Avoid absurd large numbers when the game freezes for a few seconds

        // Handle Camera Distance Zoom
        float cameraZDifference = mainCameraZTarget - mainCameraTrans.position.z;
        // Going from -60 toward -80 at 0.02 s gives -20 × 10 × 0.02 = -4, so z becomes -64. The
        // clamps below stop z from passing the target.
        float cameraCameraZoomSpeed = cameraZDifference * 10f;
        mainCameraTrans.position += new Vector3(0, 0, cameraCameraZoomSpeed) * unscaledTime;
        
        if (cameraCameraZoomSpeed > 0 && mainCameraTrans.position.z > mainCameraZTarget) {
            // Overshot, might dither from time to time no big deal
            Vector3 tooMuchZoomPos = mainCameraTrans.position;
            tooMuchZoomPos.z = mainCameraZTarget;
            mainCameraTrans.position = tooMuchZoomPos;
        }
        if (cameraCameraZoomSpeed < 0 && mainCameraTrans.position.z < mainCameraZTarget) {
            // Overshot, might dither from time to time no big deal
            Vector3 tooMuchZoomPos = mainCameraTrans.position;
            tooMuchZoomPos.z = mainCameraZTarget;
            mainCameraTrans.position = tooMuchZoomPos;
        }

        effectsCamera.orthographicSize = mainCameraTrans.position.z;

        if (distance > 0) {

            // followPosition.z was copied before the z step above, so cameraDir has no z
            // component, and this planar move keeps the zoom change that was just applied.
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

    private void HandleCameraBounds() {
    }


    public static bool CanPlayFootstepsSound() {
        return b_CanPlayFootstepsSound;
    }

    public static void FootstepsSoundResume() {
        b_CanPlayFootstepsSound = true;
        if (footstepsSoundResumeFunc != null) footstepsSoundResumeFunc();
    }

    public static void FootstepsSoundPause() {
        b_CanPlayFootstepsSound = false;
        if (footstepsSoundPauseFunc != null) footstepsSoundPauseFunc();
    }

    public static void SetGetCameraFollowPosition(Func<Vector3> GetCameraFollowPosition) {
        instance.GetCameraFollowPosition = GetCameraFollowPosition;
    }

    /// <summary>
    /// An orthographic size of 140 becomes z -63 and 200 becomes z -90, so a larger orthographic
    /// size places the camera further back.
    /// </summary>
    public static void SetZoomOrtho(float orthoTarget) {
        float zoom = orthoTarget * -.45f;   // Hardcoded to mimic Ortho zoom
        SetZoom(zoom);
    }

    /// <summary>
    /// This sets the z target directly; HandleCamera then eases toward it.
    /// </summary>
    public static void SetZoom(float zTarget) {
        instance.mainCameraZTarget = zTarget;
    }

    public static void SetZoomReset() {
        instance.mainCameraZTarget = instance.mainCameraDefaultZTarget;
    }

    public static void SetCameraMoveSpeedModifier(float cameraMoveSpeedModifier) {
        instance.cameraMoveSpeedModifier = cameraMoveSpeedModifier;
    }

    /// <summary>
    /// The threshold is 2, measured in z units after conversion. With a default of -60, a target of
    /// -59 (difference -1) follows the new default and a target of -80 (difference 20) stays. Any
    /// target closer to zero than the default always follows.
    /// </summary>
    public static void SetDefaultOrthoTarget(float mainCameraDefaultOrthoTarget) {
        float zoom = mainCameraDefaultOrthoTarget * -.45f;  // Hardcoded to mimic Ortho zoom
        if (instance.mainCameraDefaultZTarget - instance.mainCameraZTarget < 2f) {
            // was at default, set to new default now
            instance.mainCameraZTarget = zoom;
        }
        instance.mainCameraDefaultZTarget = zoom;
    }

    /// <summary>
    /// This snaps x and y to the follow point, leaving the eased z as it is.
    /// </summary>
    public static void TeleportCamera() {
        instance.TeleportCamera_Instance();
    }

}
