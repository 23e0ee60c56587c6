using UnityEngine;

/// <summary>
/// The trackpad controls; activeWindow is the window they hold.
/// </summary>
public class TrackpadWindowRules : MonoBehaviour
{
    public WindowEntity activeWindow;
}
