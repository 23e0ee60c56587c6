using UnityEngine;

/// <summary>
/// The control bar along a window's top edge.
/// </summary>
public class ControlWindow : MonoBehaviour
{
    public WindowEntity windowEntity;
    public ControlWindowUi controlWindowUi;

    public void CloseWindow()
    {
        Destroy(windowEntity.gameObject);
    }
}
