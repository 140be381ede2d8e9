/*
 * While enabled, handles the Camera2D and Camera3D events with changeCamera, whose body is empty,
 * and caches this GameObject's Camera in Awake.
 */
using UnityEngine;

public class MainCameraCopy : MonoBehaviour
{
    private Camera mCam;

    private void OnEnable()
    {
        EventManager.StartListening(GameEvent.Camera2D, changeCamera);
        EventManager.StartListening(GameEvent.Camera3D, changeCamera);
    }

    private void OnDisable()
    {
        // Removes the same handlers added in OnEnable, so a disabled object receives neither
        // event.
        EventManager.StopListening(GameEvent.Camera2D, changeCamera);
        EventManager.StopListening(GameEvent.Camera3D, changeCamera);
    }

    private void Awake()
    {
        mCam = GetComponent<Camera>();
    }

    private void changeCamera()
    {
    }
}
