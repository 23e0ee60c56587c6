using UnityEngine;

public static class WindowHelper
{
    /// <summary>
    /// The point where the camera's ray through the mouse meets the plane at depth z.
    /// </summary>
    public static Vector3 GetMouseWorldOnPlane(float z, Camera camera)
    {
        Ray ray = camera.ScreenPointToRay(Input.mousePosition);
        float distance = (z - ray.origin.z) / ray.direction.z;
        return new Vector3(ray.origin.x + ray.direction.x * distance, ray.origin.y + ray.direction.y * distance, z);
    }
}
