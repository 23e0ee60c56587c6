using UnityEngine;

/// <summary>
/// Holds the camera that windows and the control bar raycast render and aim with.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Camera mainCamera;
}
