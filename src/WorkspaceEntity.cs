using UnityEngine;

/// <summary>
/// The workspace that windows are placed under.
/// </summary>
public class WorkspaceEntity : MonoBehaviour
{
}
