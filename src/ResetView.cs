/*
 * Recentres a seated SteamVR rig so the headset faces forward and sits over a target transform. It
 * runs on the C key, joystick button 7, or Recenter, always through a coroutine that waits for the
 * end of the frame. Only the first instance is kept as the static instance.
 */
using Valve.VR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResetView : MonoBehaviour
{
    public static ResetView instance;
    [Tooltip("Put skis model here")]
    public Transform FinalPositionPoint;
    [SerializeField] Transform steamCamera;

    [SerializeField] Transform steamController;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        else
        {
            // Only this component is removed from a duplicate; its GameObject stays.
            Destroy(this);
        }
    }

    public void Recenter()
    {
        StartCoroutine(CallRecenter());
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown("joystick button 7"))
        {
            StartCoroutine(CallRecenter());
        }
    }

    public IEnumerator CallRecenter()
    {
        yield return new WaitForEndOfFrame(); //Else crashes
        ResetSeatedPos(FinalPositionPoint);
    }

    void ResetSeatedPos(Transform desiredHeadPos)
    {
        // Needs both the headset camera and the rig root; without either, only an error is logged.
        if (steamCamera != null && steamController != null)
        {
            // Calculate the offset between the camera and the object
            float cameraYawOrientation = steamCamera.rotation.eulerAngles.y;
            // Rotating the rig by minus the headset's world yaw turns the view to face world
            // forward; the offset is measured after this turn because it also moves the camera.
            steamController.Rotate(0, -cameraYawOrientation, 0);

            Vector3 cameraOffset = steamCamera.position - steamController.position;

            float currentHeadHeight = steamCamera.position.y - steamController.position.y;

            // Calculate the new position for the camera
            Vector3 newPosition = desiredHeadPos.position - cameraOffset + (Vector3.up * currentHeadHeight);

            steamController.position = newPosition;

            Debug.Log("Seat recentered!");
        }
        else
        {
            Debug.Log("Error: SteamVR objects not found!");
        }
    }
}
