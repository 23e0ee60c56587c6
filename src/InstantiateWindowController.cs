using System.Threading.Tasks;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds windows in code: a window under the workspace with its header and its control bar.
/// </summary>
public class InstantiateWindowController : MonoBehaviour
{
    public GameManager gameManager;
    public Transform workspace;
    private const float ControlBarHeight = 10;

    /// <summary>
    /// An action window is added to the active window's action windows; any other window becomes
    /// the active window.
    /// </summary>
    public Task InstantiateActionWindow(string title, Vector3 position, string id, string url, bool isActionWindow, Vector3 size, int[] contentResolution)
    {
        var windowObject = new GameObject(title);
        windowObject.SetActive(false);
        windowObject.transform.SetParent(workspace);
        windowObject.transform.position = position;
        windowObject.transform.localScale = size;
        var window = windowObject.AddComponent<WindowEntity>();
        windowObject.AddComponent<Rigidbody>();
        window.canvas = windowObject.AddComponent<Canvas>();
        window.headerEntity = windowObject.AddComponent<HeaderEntity>();
        window.headerEntity.title = windowObject.AddComponent<TMP_Text>();
        window.headerEntity.title.text = title;

        var controlBar = new GameObject("ControlWindow");
        controlBar.layer = LayerMask.NameToLayer("ControlWindow");
        controlBar.transform.SetParent(windowObject.transform);
        controlBar.transform.position = new Vector3(position.x, position.y + size.y / 2, position.z);
        controlBar.transform.localScale = new Vector3(size.x, ControlBarHeight, size.z);
        controlBar.AddComponent<BoxCollider>();
        window.controlWindow = controlBar.AddComponent<ControlWindow>();
        window.controlWindow.windowEntity = window;
        window.controlWindow.controlWindowUi = controlBar.AddComponent<ControlWindowUi>();
        window.isActionWindow = isActionWindow;

        windowObject.SetActive(true);
        window.SetWindowSettings(window, "", "", id, contentResolution, url);
        if (isActionWindow)
        {
            gameManager.activeWindow.actionWindows.Add(window);
        }
        else
        {
            gameManager.activeWindow = window;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Drops destroyed windows from the active window's action windows.
    /// </summary>
    public void CleanUpActionWindows()
    {
        gameManager.activeWindow?.actionWindows.RemoveAll(window => window == null);
    }
}
