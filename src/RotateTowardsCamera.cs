/*
 * Matches this object's x and y rotation to the main camera while keeping its own z. This happens
 * at Start and whenever V_GameHandler reports a new main camera, not every frame, so later camera
 * rotations are not followed.
 */
using UnityEngine;

public class RotateTowardsCamera : MonoBehaviour {
    private Transform cameraMainTransform;
    private Vector3 cameraEuler;

    private void Awake() {
        V_GameHandler.OnMainCameraChange += OnMainCameraChange_Handler;
        cameraMainTransform = Camera.main.transform;
    }

    private void Start() {
        SetEuler();
    }

    private void OnDestroy() {
        V_GameHandler.OnMainCameraChange -= OnMainCameraChange_Handler;
    }

    private void SetEuler() {
        Vector3 newEuler = cameraMainTransform.localEulerAngles;
        // cameraEuler starts at zero, so a camera whose rotation is zero writes nothing.
        if (newEuler != cameraEuler) {
            cameraEuler = newEuler;
            transform.localEulerAngles = new Vector3(cameraEuler.x, cameraEuler.y, transform.localEulerAngles.z);
        }
    }

    private void OnMainCameraChange_Handler() {
        cameraMainTransform = Camera.main.transform;
        SetEuler();
    }
}
