using UnityEngine;

/// <summary>
/// create asset - used to have saved info of camera pos/rot
/// </summary>
[CreateAssetMenu(menuName = "Camera/Camera Information")]
public class CameraInformation : ScriptableObject
{
    /// <summary>
    /// Position, rotation and zoom distance together describe one saved camera view.
    /// </summary>
    public Vector3 position;
    public Quaternion rotation;
    public float zoomDistance;
}
