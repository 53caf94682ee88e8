/*
 * Holds a free-roaming camera position that keyboard axes, edge scrolling and the mouse wheel move
 * and zoom. The constructor hands its GetCameraFollowPosition to a supplied setter, so whichever
 * camera that setter configures chases this position. It also attaches a V_ObjectLogic_Input that
 * routes the zoom buttons and movement vectors back here. Each Update clamps the position through
 * ValidateCameraPosition and pushes zoomOrtho out through SetZoomOrthoAction. Any real movement
 * clears a follow override, both in this object and in V_ObjectLogic_Camera, so player input takes
 * control back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using V_Animation;

public class V_ObjectLogic_Camera_ManualMovement : V_IObjectActiveLogic, V_IActiveInactive {

    private static V_ObjectLogic_Camera_ManualMovement instance;

    private V_Object parentObject;
    private bool active;

    private float cameraMoveSpeed;
    private Vector3 position;
    private float zoomOrtho;
    private float zoomMin;
    private float zoomMax;

    /// <summary>
    /// SetZoomOrthoAction is called every Update without a null check, so callers must supply it.
    /// ValidateCameraPosition and CanZoomWheel fall back to identity and always-true when given
    /// null.
    /// </summary>
    private Action<float> SetZoomOrthoAction;
    private Func<Vector3, Vector3> ValidateCameraPosition;
    private Func<bool> CanZoomWheel;
    private Func<Vector3> GetCameraFollowPositionOverride;

    private V_ObjectLogic_Input logicInput;
    
    /// <summary>
    /// The constructor registers the input logic with the parent object, and Create then adds this
    /// logic to the same object.
    /// </summary>
    public V_ObjectLogic_Camera_ManualMovement(V_Object parentObject, float cameraMoveSpeed, Vector3 position, float zoomOrtho, float zoomMin, float zoomMax, Action<Func<Vector3>> SetGetCameraFollowPosition, Action<float> SetZoomOrthoAction, Func<Vector3, Vector3> ValidateCameraPosition, Func<bool> CanZoomWheel) {
        instance = this;
        active = true;

        this.parentObject = parentObject;
        this.cameraMoveSpeed = cameraMoveSpeed;
        this.position = position;
        this.zoomOrtho = zoomOrtho;
        this.zoomMin = zoomMin;
        this.zoomMax = zoomMax;
        this.SetZoomOrthoAction = SetZoomOrthoAction;
        if (ValidateCameraPosition == null) ValidateCameraPosition = (Vector3 vec) => vec;
        this.ValidateCameraPosition = ValidateCameraPosition;
        if (CanZoomWheel == null) CanZoomWheel = () => true;
        this.CanZoomWheel = CanZoomWheel;
        SetGetCameraFollowPosition(GetCameraFollowPosition);

        // The zoom buttons map to ZoomIn and ZoomOut, and both movement vectors feed the position.
        Dictionary<InputHandler.ButtonAction, Action> dictionary = new Dictionary<InputHandler.ButtonAction, Action>();
        dictionary[InputHandler.ButtonAction.ZoomIn] = ZoomIn;
        dictionary[InputHandler.ButtonAction.ZoomOut] = ZoomOut;
        logicInput = new V_ObjectLogic_Input(null, null, dictionary, OnMovementVector, OnSecondaryMovementVector);
        parentObject.AddActiveLogic(logicInput);
    }

    public static V_ObjectLogic_Camera_ManualMovement GetInstance() {
        return instance;
    }

    public V_ObjectLogic_Input GetLogicInput() {
        return logicInput;
    }

    public void SetZoomOrtho(float zoomOrtho) {
        this.zoomOrtho = zoomOrtho;
    }

    /// <summary>
    /// ZoomIn lowers the orthographic size by 20 and clamps it at zoomMin. For example, 70 with a
    /// minimum of 60 becomes 50 and is then clamped to 60.
    /// </summary>
    private void ZoomIn() {
        zoomOrtho -= 20f;
        if (zoomOrtho < zoomMin) zoomOrtho = zoomMin;
    }

    private void ZoomOut() {
        zoomOrtho += 20f;
        if (zoomOrtho > zoomMax) zoomOrtho = zoomMax;
    }


    public Vector3 GetCameraFollowPosition() {
        return position;
    }

    public void SetPosition(Vector3 position) {
        this.position = position;
    }


    private void OnMovementVector(Vector3 movementVector, float deltaTime) {
        // With a speed of 50, input (1,0) and 0.02 s, the position moves 1 unit right.
        position += movementVector * cameraMoveSpeed * deltaTime;

        // Disable GetCameraFollowPositionOverride
        if (GetCameraFollowPositionOverride != null && movementVector.magnitude > 0) {
            // Only non-zero input clears the override, so an idle stick leaves a scripted follow
            // in place.
            GetCameraFollowPositionOverride = null;
            V_ObjectLogic_Camera.SetGetCameraFollowPositionOverride(null);
        }
    }

    private void OnSecondaryMovementVector(Vector3 secondaryMovementVector, float deltaTime) {
        position += secondaryMovementVector * cameraMoveSpeed * deltaTime;

        // Disable GetCameraFollowPositionOverride
        if (GetCameraFollowPositionOverride != null && secondaryMovementVector.magnitude > 0) {
            GetCameraFollowPositionOverride = null;
            V_ObjectLogic_Camera.SetGetCameraFollowPositionOverride(null);
        }
    }

    
    public void Update(float deltaTime) {
        if (!active)
            return;
        
        // Mouse wheel zoom
        if (Input.GetAxis("MouseAxis3") < 0 && CanZoomWheel()) {
            // Every frame with a non-zero wheel value changes the zoom by one 20-unit step, and
            // only while CanZoomWheel allows it.
            ZoomOut();
        }
        if (Input.GetAxis("MouseAxis3") > 0 && CanZoomWheel()) {
            ZoomIn();
        }
        
        if (Options.EdgeScrolling) {
            // A 10-pixel margin at each screen edge sets the direction. In a corner both
            // components are set, so the move is √2 ≈ 1.41 times the speed.
            int w = Screen.width, h = Screen.height;
            int m = 10;
            Vector3 mDir = Vector3.zero;
            if (Input.mousePosition.x >= w - m) mDir.x = +1;
            if (Input.mousePosition.x <= m) mDir.x = -1;
            if (Input.mousePosition.y >= h - m) mDir.y = +1;
            if (Input.mousePosition.y <= m) mDir.y = -1;
            position += mDir * cameraMoveSpeed * deltaTime;

            // Disable GetCameraFollowPositionOverride
            if (GetCameraFollowPositionOverride != null && mDir.magnitude > 0) {
                GetCameraFollowPositionOverride = null;
                V_ObjectLogic_Camera.SetGetCameraFollowPositionOverride(null);
            }
        }
        
        // Validation runs after every movement source has been applied, so the clamped position is
        // what the camera follows.
        position = ValidateCameraPosition(position);

        // The zoom is pushed every frame, even when it has not changed.
        SetZoomOrthoAction(zoomOrtho);
    }

    /// <summary>
    /// The same update runs whether the super logic is active or inactive; only the active flag
    /// stops it.
    /// </summary>
    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }
    public void UpdateAsSuperLogicInactive(float deltaTime) {
        Update(deltaTime);
    }

    /// <summary>
    /// The input logic is switched along with this logic, so buttons and axes stop while inactive.
    /// </summary>
    public void SetActive() {
        active = true;
        logicInput.SetActive();
    }

    public void SetInactive() {
        active = false;
        logicInput.SetInactive();
    }


    /*
     * Static Functions
     * */
    public static V_ObjectLogic_Camera_ManualMovement Create(float cameraMoveSpeed, Vector3 position, float zoom, float zoomMin, float zoomMax, Action<Func<Vector3>> SetGetCameraFollowPosition, Action<float> SetZoomOrtho, Func<Vector3, Vector3> ValidateCameraPosition, Func<bool> CanZoomWheel = null) {
        // Destroying any earlier object with this name keeps a single manual camera, and the new
        // constructor replaces the static instance.
        V_Object.TryDestroyObject("V_ObjectLogic_Camera_ManualMovement");
        V_Object parentObjectLogic = V_Object.CreateObject("V_ObjectLogic_Camera_ManualMovement", V_Main.UpdateType.Camera);

        V_ObjectLogic_Camera_ManualMovement logic = new V_ObjectLogic_Camera_ManualMovement(parentObjectLogic, cameraMoveSpeed, position, zoom, zoomMin, zoomMax, SetGetCameraFollowPosition, SetZoomOrtho, ValidateCameraPosition, CanZoomWheel);
        parentObjectLogic.AddActiveLogic(logic);
        return logic;
    }

    public static void SetCameraFollowPosition(Vector3 position) {
        instance.position = position;
    }

    public static void SetZoomOrtho_Static(float zoomOrtho) {
        instance.zoomOrtho = zoomOrtho;
    }

    /// <summary>
    /// The override is stored here so that movement can detect it and clear it, and it is forwarded
    /// so V_ObjectLogic_Camera follows it immediately.
    /// </summary>
    public static void SetGetCameraFollowPositionOverride(Func<Vector3> GetCameraFollowPositionOverride) {
        instance.GetCameraFollowPositionOverride = GetCameraFollowPositionOverride;

        V_ObjectLogic_Camera.SetGetCameraFollowPositionOverride(GetCameraFollowPositionOverride);
    }

    /// <summary>
    /// This is the only static setter that tolerates a missing instance.
    /// </summary>
    public static void SetCameraMoveSpeed(float cameraMoveSpeed) {
        if (instance != null) instance.cameraMoveSpeed = cameraMoveSpeed;
    }

}
