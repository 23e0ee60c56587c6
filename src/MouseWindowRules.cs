using UnityEngine;

/// <summary>
/// The mouse controls; activeWindow is the window they hold.
/// </summary>
public class MouseWindowRules : MonoBehaviour
{
    public WindowEntity activeWindow;
}
