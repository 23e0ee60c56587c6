/*
 * Builds the whole scene once at load and later starts the service connection. Engine.Load finds
 * BuildScene by its attribute and runs it. BuildScene makes a Player with the camera at z -10, an
 * empty Workspace, and an inactive GameManager object; it adds and wires that object's components,
 * then activates it. Start runs on the first frame, after the example may have replaced address
 * from its arguments, and connects the WebSocket client to that address.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's parts. Its start builds the scene, and its Start connects to the service.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Matches the port the service stub listens on by default, 8765.
    /// </summary>
    public string address = "ws://localhost:8765/";
    public WindowEntity activeWindow;
    public CameraController cameraController;
    public SplashScreenController splashScreenController;
    public InstantiateWindowController instantiateWindowController;
    public PersistencyManager persistencyManager;
    public TrackpadUtilities trackpadUtilities;
    public TrackpadWindowRules trackpadWindowRules;
    public MouseWindowRules mouseWindowRules;
    public WebSocketClient webSocketClient;

    /// <summary>
    /// Builds what the scene holds: the player's camera, the workspace and the wired GameManager.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void BuildScene()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(0, 0, -10);
        var cameraController = player.AddComponent<CameraController>();
        cameraController.mainCamera = player.AddComponent<Camera>();

        var workspace = new GameObject("Workspace");
        workspace.AddComponent<WorkspaceEntity>();

        var root = new GameObject("GameManager") { tag = "GameManager" };
        // Components added to an inactive object do not run Awake until SetActive(true), so every
        // reference below is set before any of them wakes.
        root.SetActive(false);
        var gameManager = root.AddComponent<GameManager>();
        gameManager.cameraController = cameraController;
        root.AddComponent<ControlHeaderState>();
        var splashScreen = gameManager.splashScreenController = root.AddComponent<SplashScreenController>();
        // Both texts sit on the same object, so only these references tell them apart;
        // GetComponent<TMP_Text> on root would always return loadingText.
        splashScreen.loadingText = root.AddComponent<TMP_Text>();
        splashScreen.versionText = root.AddComponent<TMP_Text>();
        splashScreen.progressBar = root.AddComponent<Image>();
        gameManager.instantiateWindowController = root.AddComponent<InstantiateWindowController>();
        gameManager.instantiateWindowController.gameManager = gameManager;
        gameManager.instantiateWindowController.workspace = workspace.transform;
        gameManager.persistencyManager = root.AddComponent<PersistencyManager>();
        gameManager.persistencyManager.queueHttpController = root.AddComponent<QueueHttpController>();
        gameManager.trackpadUtilities = root.AddComponent<TrackpadUtilities>();
        gameManager.trackpadUtilities.gameManager = gameManager;
        gameManager.trackpadWindowRules = root.AddComponent<TrackpadWindowRules>();
        gameManager.mouseWindowRules = root.AddComponent<MouseWindowRules>();
        gameManager.webSocketClient = root.AddComponent<WebSocketClient>();
        gameManager.webSocketClient.gameManager = gameManager;
        root.SetActive(true);
    }

    void Start()
    {
        // The connection task is discarded, so Start returns at once and frames keep running while
        // it connects.
        _ = webSocketClient.ConnectAsync(address);
    }
}
