using UnityEngine;

/// <summary>
/// Each frame, it highlights the control bar under the mouse and restores the previous bar when the
/// mouse leaves.
/// </summary>
public class ControlHeaderState : MonoBehaviour
{
    private CameraController cameraController;
    private GameManager gameManager;
    private Ray ray;
    private int controlBorderMask;
    public WindowEntity currentWindowEntity;
    public bool isFullScreen = false;

    void Awake()
    {
        gameManager = GetComponent<GameManager>();
        cameraController = GameObject.FindWithTag("Player").GetComponent<CameraController>();
        // The raycast hits only colliders on the ControlWindow layer.
        controlBorderMask = LayerMask.GetMask("ControlWindow");
    }

    void Update()
    {
        // Create ray from the camera to the mouse position
        ray = cameraController.mainCamera.ScreenPointToRay(Input.mousePosition);

        // Perform the raycast to detect intersection with a collider on the control window
        if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, controlBorderMask))
        {
            ControlWindow newControlWindow = hit.collider.GetComponent<ControlWindow>();
            // Every collider on this layer must carry a ControlWindow. Its fields are read here
            // before the null check below.
            if (currentWindowEntity != newControlWindow.windowEntity)
            {
                // Moving straight from one bar onto another puts the previous one back.
                if (currentWindowEntity != null)
                {
                    currentWindowEntity.controlWindow.controlWindowUi.SetDefaultButtons();
                }
                currentWindowEntity = newControlWindow.windowEntity;
            }
            // The hover buttons are set only on a state change, not again each frame.
            if (newControlWindow != null && newControlWindow.controlWindowUi.controlWindowState != ControlWindowState.Hovered)
            {
                newControlWindow.controlWindowUi.SetHoverButtons();
            }
        }
        else if (currentWindowEntity != null)
        {
            // If there's an active window, revert it to default state if the mouse was over it
            if (gameManager.activeWindow != null)
            {
                // While a trackpad or mouse rule holds a window, the bar stays selected.
                // currentWindowEntity is not cleared, so this check repeats every frame until that
                // ends.
                if (gameManager.trackpadWindowRules.activeWindow != null || gameManager.mouseWindowRules.activeWindow != null)
                {
                    currentWindowEntity.controlWindow.controlWindowUi.SetSelectedButtons();
                    return;
                }
                else
                {
                    currentWindowEntity.controlWindow.controlWindowUi.SetDefaultButtons();
                }
            }
            else
            {
                currentWindowEntity.controlWindow.controlWindowUi.SetDefaultButtons();
            }

            currentWindowEntity = null;
        }
    }
}
