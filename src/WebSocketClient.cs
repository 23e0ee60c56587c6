using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using TrackpadHttpResponse;
using UnityEngine;

/// <summary>
/// Keeps one reconnecting socket to a local service and turns each incoming JSON-RPC message into
/// splash screen progress or window actions on the Unity main thread.
/// </summary>
public class WebSocketClient : MonoBehaviour
{
    public GameManager gameManager;
    private ClientWebSocket _client;
    private Uri _serverUri;
    private CancellationTokenSource _cts;
    private InitHttp initHttp;
    private bool _isConnecting = false; // Track if connection attempt is in progress
    private int _baseDelay = 1000;
    private int _maxDelay = 30000;
    private bool _autoReconnect = true; // Flag to control reconnection behavior
    private int lastProgressPercentage = 0; // Track last progress percentage

    private void Awake()
    {
        // Touching the dispatcher here creates it on the main thread before any socket callback
        // runs on a pool thread and enqueues work.
        UnityMainThreadDispatcher.Instance();
    }

    /// <summary>
    /// Retries until connected or until Disconnect cancels, with the delay doubling on each failure
    /// and capped at _maxDelay, so 2s, 4s, 8s, 16s, 30s, 30s and so on. A second call while one is
    /// in progress returns at once without waiting for it.
    /// </summary>
    public async Task ConnectAsync(string serverAddress)
    {
        // Prevent multiple connection attempts
        if (_isConnecting)
        {
            Debug.Log("Connection attempt already in progress. Skipping.");
            return;
        }
        // This flag is cleared on the already-open path, after a successful connect or when
        // Disconnect ends the retries; until then every later call returns early.
        _isConnecting = true;

        _serverUri = new Uri(serverAddress);

        // Create a new client instance if needed
        if (_client == null || _client.State == WebSocketState.Closed || _client.State == WebSocketState.Aborted)
        {
            _client = new ClientWebSocket();
            Debug.Log("Created new WebSocket client instance.");
        }
        else if (_client.State == WebSocketState.Open)
        {
            // Already connected, no need to reconnect
            Debug.Log("WebSocket is already connected.");
            _isConnecting = false;
            return;
        }

        // Only create a new cancellation token if needed
        if (_cts == null || _cts.IsCancellationRequested)
        {
            _cts = new CancellationTokenSource();
        }

        int delay = _baseDelay;
        bool connected = false;

        while (!connected && !_cts.IsCancellationRequested)
        {
            try
            {
                await _client.ConnectAsync(_serverUri, _cts.Token);
                Debug.Log("WebSocket connected successfully.");
                connected = true;

                // Process incoming messages in a non-blocking way
                Task.Run(async () => {
                    await ReceiveMessagesAsync();
                });
            }
            catch (Exception ex)
            {
                // The delay doubles before the first wait, so the first retry already waits 2
                // seconds, not _baseDelay.
                delay = Math.Min(_maxDelay, delay * 2);
                Debug.Log($"WebSocket connection failed: {ex.Message}");
                Debug.Log($"Retrying in {delay / 1000} seconds...");

                // Recreate client if needed after failure
                if (_client != null && (_client.State == WebSocketState.Aborted || _client.State == WebSocketState.Closed))
                {
                    _client.Dispose();
                    _client = new ClientWebSocket();
                    Debug.Log("Recreated WebSocket client after failure.");
                }

                await Task.Delay(delay);
            }
        }

        _isConnecting = false;
    }

    /// <summary>
    /// Sends one text frame. When the socket is not open and auto-reconnect is on, it waits for a
    /// reconnect and tries once more; otherwise the message is dropped. Send errors are logged and
    /// rethrown.
    /// </summary>
    public async Task SendMessageAsync(string message)
    {
        try
        {
            if (_client != null && _client.State == WebSocketState.Open)
            {
                var buffer = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
                await _client.SendAsync(buffer, WebSocketMessageType.Text, true, _cts.Token);
            }
            else
            {
                Debug.LogError("WebSocket is not connected.");
                try
                {
                    Debug.LogWarning("WebSocketNotConnected: Attempted to send message when WebSocket is not connected");
                }
                catch (Exception trackEx)
                {
                    Debug.LogError($"Failed to track WebSocket not connected error: {trackEx.Message}");
                }

                // Try to reconnect and send again
                if (_autoReconnect && _serverUri != null)
                {
                    Debug.Log("Attempting to reconnect before sending message...");
                    await ConnectAsync(_serverUri.ToString());

                    if (_client != null && _client.State == WebSocketState.Open)
                    {
                        var retryBuffer = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
                        await _client.SendAsync(retryBuffer, WebSocketMessageType.Text, true, _cts.Token);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            try
            {
                Debug.LogWarning($"{ex}: Error sending WebSocket message");
            }
            catch (Exception trackEx)
            {
                Debug.LogError($"Failed to track WebSocket send error: {trackEx.Message}");
            }
            throw;
        }
    }

    /// <summary>
    /// Reads until the socket leaves the Open state. A message that fails to parse or to be handled
    /// is logged and skipped. On a receive exception it reconnects when allowed and not cancelled by
    /// Disconnect, and then ends, because the successful reconnect starts a new loop of its own.
    /// </summary>
    private async Task ReceiveMessagesAsync()
    {
        // A message longer than the 1024-byte buffer is read in pieces and joined up to EndOfMessage.
        var buffer = new ArraySegment<byte>(new byte[1024]);

        while (_client != null && _client.State == WebSocketState.Open)
        {
            try
            {
                var received = new ArrayBufferWriter<byte>();
                WebSocketReceiveResult result;
                do
                {
                    result = await _client.ReceiveAsync(buffer, _cts.Token);
                    received.Write(buffer.AsSpan(0, result.Count));
                } while (!result.EndOfMessage);

                // Only text frames are handled. A close frame moves the socket out of Open, and
                // the loop condition ends the loop.
                switch (result.MessageType)
                {
                    case WebSocketMessageType.Text:
                        string message = Encoding.UTF8.GetString(received.WrittenSpan);
                        try
                        {
                            Debug.Log($"Deserialized message: {message}");

                            var response = JsonSerializer.Deserialize<JsonRpcWebsocketResponse>(message);

                            // Progress messages are told apart by method name. Every other message
                            // is treated as a window action.
                            if (response.Method == "download_progress")
                            {
                                HandleDownloadProgress(response);
                            }
                            else
                            {
                                HandleHttpResponse(response);
                            }

                            break;
                        }
                        catch (JsonException jsonEx)
                        {
                            Debug.LogError($"Deserialization error: {jsonEx.Message}");
                            try
                            {
                                Debug.LogWarning($"{jsonEx}: WebSocket JSON deserialization error");
                            }
                            catch (Exception trackEx)
                            {
                                Debug.LogError($"Failed to track JSON deserialization error: {trackEx.Message}");
                            }
                            break;
                        }
                        catch (Exception handleEx)
                        {
                            Debug.LogError($"Error handling message: {handleEx.Message}");
                            break;
                        }

                }
            }
            catch (WebSocketException ex)
            {
                Debug.LogError($"WebSocket error: {ex.Message}");
                try
                {
                    Debug.LogWarning($"{ex}: WebSocket receive error");
                }
                catch (Exception trackEx)
                {
                    Debug.LogError($"Failed to track WebSocket receive error: {trackEx.Message}");
                }

                // Attempt to reconnect on WebSocket error
                if (_autoReconnect && _serverUri != null && !_cts.IsCancellationRequested)
                {
                    Debug.Log("WebSocket error. Attempting to reconnect...");
                    await ConnectAsync(_serverUri.ToString());
                }

                break;
            }
            catch (Exception ex)
            {
                Debug.LogError($"Unexpected error in WebSocket receive loop: {ex.Message}");
                try
                {
                    Debug.LogWarning($"{ex}: Unexpected WebSocket error");
                }
                catch (Exception trackEx)
                {
                    Debug.LogError($"Failed to track unexpected WebSocket error: {trackEx.Message}");
                }

                // Attempt to reconnect on unexpected error
                if (_autoReconnect && _serverUri != null && !_cts.IsCancellationRequested)
                {
                    Debug.Log("Unexpected WebSocket error. Attempting to reconnect...");
                    await ConnectAsync(_serverUri.ToString());
                }

                break;
            }
        }
    }

    /// <summary>
    /// Runs on the receive thread, not the main thread. Any error, including a missing Params or
    /// Result, is logged and swallowed.
    /// </summary>
    public void HandleDownloadProgress(JsonRpcWebsocketResponse response)
    {
        try
        {
            var state = gameManager.splashScreenController.appInstallationStates;
            gameManager.splashScreenController.UpdateLoadingText(state + " " + response.Params.Result.AppName.UppercaseFirst());
            // For example "v.1.2" is shown as "Version 1.2", and a missing version shows as an
            // empty string.
            gameManager.splashScreenController.UpdateVersionText(response.Params.Result.ContainerVersion?.Replace("v.", "Version ") ?? "");
            gameManager.splashScreenController.UpdateProgress(response.Params.Result.Percentage);

            // The last in-progress percentage is kept so a completion can be told apart from one
            // that had no progress before it.
            if (response.Params.Result.Status == "InProgress")
            {
                lastProgressPercentage = (int)response.Params.Result.Percentage;
            }
            else if (response.Params.Result.Status == "Completed")
            {
                // Check if the last stored progress was 0
                if (lastProgressPercentage == 0)
                {
                    gameManager.splashScreenController.ResetSplashScreen();
                }

                // Reset the progress for the next time
                lastProgressPercentage = 0;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError($"Error handling download progress: {ex.Message}");
        }
    }

    /// <summary>
    /// Messages without Params or Result are ignored. INIT, CLOSE and SEARCH have their own
    /// branches; any other action opens or closes an action window titled Title. All Unity work is
    /// queued onto the main thread.
    /// </summary>
    public void HandleHttpResponse(JsonRpcWebsocketResponse response)
    {
        if (response != null && response.Params != null && response.Params.Result != null)
        {
            string title = response.Params.Result.Title;
            string action = response.Params.Result.Action;
            string id = response.Params.Result.Id;
            bool active = response.Params.Result.Active;
            string position = response.Params.Result.Position;
            float[] coordinates = response.Params.Result.Coordinates;
            float[] size = response.Params.Result.Size;
            int[] contentResolution = response.Params.Result.ContentResolution;
            string type = response.Params.Result.Type;
            string url = response.Params.Result.Url;

            Debug.Log($"Action: {action.ToUpper()}, ID: {id}, Active: {active}, Position: {position}, Coordinates: {string.Join(",", coordinates ?? new float[0])}, Size: {string.Join(",", size ?? new float[0])}, Content Resolution: {string.Join(",", contentResolution ?? new int[0])}, Type: {type}, URL: {url}");
            // The active window is captured now, so queued work acts on the window that was active
            // when the message arrived, not when it runs.
            var parentWindow = gameManager.activeWindow;

            switch (action.ToUpper())
            {
                case "INIT":
                    UnityMainThreadDispatcher.Instance().Enqueue(() =>
                    {
                        if (parentWindow?.controlWindow != null)
                        {
                            // Set the websocket ID
                            parentWindow.websocketId = id;
                        }
                    });
                    return;

                case "CLOSE":
                    UnityMainThreadDispatcher.Instance().Enqueue(async () =>
                    {
                        try
                        {
                            // Close all action windows
                            gameManager.instantiateWindowController.CleanUpActionWindows(); // Clean up any existing action windows

                            foreach (var window in parentWindow?.actionWindows ?? new List<WindowEntity>())
                            {
                                if (window != null)
                                {
                                    // Close the window
                                    window.controlWindow.CloseWindow();
                                }
                            }

                            // Close the parent window
                            if (parentWindow?.controlWindow != null)
                            {
                                // The layout is saved before the parent closes, since the save
                                // reads the parent window.
                                await gameManager.persistencyManager.queueHttpController.QueueSaveRequest(parentWindow, true, true);
                                parentWindow.controlWindow.CloseWindow();
                            }

                            // Disable trackpad controls
                            StartCoroutine(gameManager.trackpadUtilities.SetTrackpadPluginRunningState(false));

                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($"Error closing window: {ex.Message}");
                        }
                    });
                    return;

                case "SEARCH":
                    UnityMainThreadDispatcher.Instance().Enqueue(async () =>
                    {
                        try
                        {
                            gameManager.instantiateWindowController.CleanUpActionWindows(); // Clean up any existing action windows

                            foreach (var window in parentWindow?.actionWindows)
                            {
                                if (window != null)
                                {
                                    // Close the window
                                    window.controlWindow.CloseWindow();
                                }
                            }

                            // Then save it to the data file
                            await Task.Delay(1000); // Give time to save previous windows
                            gameManager.instantiateWindowController.CleanUpActionWindows(); // Clean up any existing action windows
                            await gameManager.persistencyManager.queueHttpController.QueueSaveRequest(parentWindow, true);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError($"Error searching window: {ex.Message}");
                        }
                    });
                    return;
            }

            UnityMainThreadDispatcher.Instance().Enqueue(async () =>
            {
                try
                {
                    // Current action windows
                    List<WindowEntity> initialActionWindows = parentWindow.actionWindows;

                    // Clean up existing action windows before creating a new one
                    gameManager.instantiateWindowController.CleanUpActionWindows();

                    // Close existing action windows
                    if (!active)
                    {
                        foreach (var window in initialActionWindows)
                        {
                            if (window != null && window.gameObject.activeInHierarchy)
                            {
                                if (window != parentWindow && title == window.windowSettings.title)
                                {
                                    window.controlWindow.CloseWindow();
                                }
                            }
                        }
                    }

                    else // Create new action window
                    {
                        bool hasActionWindow = false;
                        foreach (var window in initialActionWindows)
                        {
                            if (window != null && title == window.windowSettings.title)
                            {
                                hasActionWindow = true;
                            }
                        }

                        // A window is created only when none with that title exists, so a repeated
                        // activation does not duplicate it.
                        if (!hasActionWindow)
                        {
                            // Spawn the window with the parallel position
                            Vector3 mouseWorldPositionParallel = WindowHelper.GetMouseWorldOnPlane(parentWindow.transform.position.z, gameManager.cameraController.mainCamera);
                            var xPos = mouseWorldPositionParallel.x + coordinates[0];
                            var yPos = mouseWorldPositionParallel.y + coordinates[1];

                            // Create new window and wait for it to complete
                            await gameManager.instantiateWindowController.InstantiateActionWindow(title, new Vector3(xPos, yPos, parentWindow.transform.position.z), id, url, true, new Vector3(size[0], size[1], size[2]), contentResolution);
                        }
                    }

                    // Wait a bit to ensure all new windows are properly registered
                    await Task.Delay(100);

                    // Clean up any remaining action windows before saving
                    gameManager.instantiateWindowController.CleanUpActionWindows();

                    // Save the changes with all currently active windows
                    await gameManager.persistencyManager.queueHttpController.QueueSaveRequest(parentWindow, true);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error initializing or close window: {ex.Message}");
                }
            });
        }
    }

    /// <summary>
    /// Cancels pending socket work and drops the client. The receive loop or connect retries that the
    /// cancel ends do not reconnect; auto-reconnect is left as it is for later sends.
    /// </summary>
    public void Disconnect()
    {
        if (_cts != null)
        {
            _cts.Cancel();
        }

        if (_client != null && _client.State != WebSocketState.Closed)
        {
            _client.Dispose();
            _client = null;
        }
    }

    // Turns reconnecting after a receive error, and before a send, on or off.
    public void SetAutoReconnect(bool enabled)
    {
        _autoReconnect = enabled;
    }
}
