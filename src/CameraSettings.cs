using UnityEngine;

/// <summary>
/// create asset - used to store camera settings so that each different camera can have different settings and have designers modify them easily
/// </summary>
[CreateAssetMenu(menuName = "Camera/Camera Settings")]
public class CameraSettings : ScriptableObject
{
    [Header("Smooth")]
    public bool smoothCamera;
    public float smoothCameraSpeed;
    public float smoothRotateSpeed;

    public float FieldOfView = 20f;

    [Header("Zoom")]
    public float minDistance = 50;
    public float maxDistance = 400;
    public float zoomSpeed = 5;

    [Header("Rotation")]
    public bool xLock = true;
    public bool yLock = true;
    public float xMinRotationLimit = 45;
    public float xMaxRotationLimit = 45;
    /// <summary>
    /// Defaults give a vertical range from -20 to 60, an 80 degree span.
    /// </summary>
    public float yMinRotationLimit = -20;
    public float yMaxRotationLimit = 60;
    public float orbitSpeed = 4;
    public float smoothZoomSpeed = 2.0f;

    [Header("Collision")]
    public bool cameraCollision = true;
    public float cameraRadius = 1;

    [Header("Lock")]
    public bool cameraLock = true;
}
