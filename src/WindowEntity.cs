/*
 * Holds a window's scene references and its saved settings. Awake finds the GameManager and the
 * player camera by tag and caches the Rigidbody and BoxCollider on this object. Start reads the
 * WorkspaceEntity from the parent transform, so a window is expected to sit under an object that
 * has one. SetWindowSettings rebuilds a window's settings from its transform and header title.
 */
using System.Collections.Generic;
using TrackpadHttpResponse;
using UnityEngine;

public class WindowEntity : MonoBehaviour
{
    public GameManager gameManager;
    public WebviewController webviewController;
    public HeaderEntity headerEntity;
    public GameObject bodyPanel;
    public BoxCollider headerCollider;
    public GameObject[] borders;
    public Rigidbody rb;
    public BoxCollider boxCollider;
    public Vector3 targetPosition;
    public WindowType windowType = WindowType.App;
    public WorkspaceEntity workspaceEntity;
    public ControlWindow controlWindow;
    public Canvas canvas;
    /// <summary>
    /// WebSocketClient walks this list to find action windows by title and close them.
    /// </summary>
    public List<WindowEntity> actionWindows = new();
    public bool isPortfolio = false;
    public WindowEntity parentPortfolio;
    public int id;
    public WindowSettings windowSettings = new();
    public string websocketId; // For sending messages through the websocket connection
    public bool isActionWindow;

    void Awake()
    {
        gameManager = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
        rb = GetComponent<Rigidbody>();
        boxCollider = GetComponent<BoxCollider>();
        targetPosition = rb.position;
        canvas.worldCamera = GameObject.FindWithTag("Player").GetComponent<CameraController>().mainCamera;
    }

    void Start()
    {
        workspaceEntity = transform.parent.gameObject.GetComponent<WorkspaceEntity>();
    }

    /// <summary>
    /// Acts on the windowEntity argument, which need not be this window, and always overwrites
    /// workspaceId, even with the empty default.
    /// </summary>
    public void SetWindowSettings(WindowEntity windowEntity, string workspaceId = "", string appId = "", string id = "", int[] contentResolution = null, string url = "", bool isLoaded = false)
    {
        // appId is taken only while the stored one is empty. id and url replace the stored values
        // unless they are passed as empty. A null contentResolution becomes 1920 by 1080.
        windowEntity.windowSettings = new WindowSettings
        {
            workspaceId = workspaceId,
            appId = windowEntity.windowSettings.appId == "" ? appId : windowEntity.windowSettings.appId,
            guid = id == "" ? windowEntity.windowSettings.guid : id,
            position = new float[] { windowEntity.transform.position.x, windowEntity.transform.position.y, windowEntity.transform.position.z },
            scale = new float[] { windowEntity.transform.localScale.x, windowEntity.transform.localScale.y, windowEntity.transform.localScale.z },
            contentResolution = contentResolution ?? new int[] { 1920, 1080 }, // Default resolution if not provided
            url = url == "" ? windowEntity.windowSettings.url : url,
            title = windowEntity.headerEntity.title.text
        };
    }
}
