using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Saves a window's layout to its data file, &lt;guid&gt;.json in Application.persistentDataPath.
/// </summary>
public class QueueHttpController : MonoBehaviour
{
    private static readonly JsonSerializerOptions jsonOptions = new() { IncludeFields = true };
    private Task _lastSave = Task.CompletedTask;

    /// <summary>
    /// Called on the main thread, which reads the settings; the writes run one after another, in order.
    /// </summary>
    public Task QueueSaveRequest(WindowEntity window, bool saveActionWindows, bool isClosing = false)
    {
        var actionWindows = saveActionWindows ? window.actionWindows.Where(actionWindow => actionWindow != null) : Enumerable.Empty<WindowEntity>();
        string json = JsonSerializer.Serialize(new
        {
            window = window.windowSettings,
            actionWindows = actionWindows.Select(actionWindow => actionWindow.windowSettings).ToArray(),
            closed = isClosing
        }, jsonOptions);
        string path = Path.Combine(Application.persistentDataPath, window.windowSettings.guid + ".json");

        return _lastSave = _lastSave.ContinueWith(_ => File.WriteAllText(path, json), TaskScheduler.Default);
    }
}
