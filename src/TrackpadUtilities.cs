using System.Collections;
using UnityEngine;

public class TrackpadUtilities : MonoBehaviour
{
    public GameManager gameManager;

    /// <summary>
    /// Switches the trackpad controls on or off.
    /// </summary>
    public IEnumerator SetTrackpadPluginRunningState(bool running)
    {
        gameManager.trackpadWindowRules.enabled = running;
        yield break;
    }
}
