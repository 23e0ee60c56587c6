/*
 * Stores which look a window's control bar has; each setter only records the matching state, which
 * the example prints every frame.
 */
using UnityEngine;

/// <summary>
/// The look of a window's control bar.
/// </summary>
public class ControlWindowUi : MonoBehaviour
{
    public ControlWindowState controlWindowState = ControlWindowState.Default;

    public void SetHoverButtons()
    {
        controlWindowState = ControlWindowState.Hovered;
    }

    public void SetSelectedButtons()
    {
        controlWindowState = ControlWindowState.Selected;
    }

    public void SetDefaultButtons()
    {
        controlWindowState = ControlWindowState.Default;
    }
}
