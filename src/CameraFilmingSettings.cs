/*
 * Designer-editable asset holding a filming-mode flag and zoom, rotate and pan speeds.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Camera/Camera Film settings")]
public class CameraFilmingSettings : ScriptableObject
{
    public bool filmingMode;

    [Header("Speeds")]
    public float zoomSpeed;
    public float rotateSpeed;
    public float panSpeed;
}
