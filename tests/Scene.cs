using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The program as the player starts it, connected to the service stand-in on a port of its own, with
/// an app window of its own open at (0, 0, 0), 400 by 300.
/// </summary>
public sealed class Scene : IDisposable
{
    public readonly Service service;
    public readonly GameManager gameManager;
    public readonly WindowEntity appWindow;
    private readonly SynchronizationContext _testContext = SynchronizationContext.Current;

    public Scene()
    {
        int port = FreePort();
        service = new Service(port);
        Engine.Load(typeof(GameManager).Assembly);
        gameManager = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
        gameManager.address = $"ws://localhost:{port}/";
        gameManager.instantiateWindowController.InstantiateActionWindow("App", new Vector3(0, 0, 0), Guid.NewGuid().ToString(), "https://example.org/", false, new Vector3(400, 300, 1), null);
        appWindow = gameManager.activeWindow;
        Pump(() => service.ClientCount == 1);
    }

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Opens an action window of the app window, 100 by 50, with its title as its id.</summary>
    public WindowEntity OpenActionWindow(string title, Vector3 position)
    {
        gameManager.instantiateWindowController.InstantiateActionWindow(title, position, title, "", true, new Vector3(100, 50, 1), null);
        return appWindow.actionWindows[^1];
    }

    /// <summary>
    /// Waits for one round trip, an INIT: the service counts the client before the client has read its answer.
    /// </summary>
    public void WaitUntilOpen()
    {
        Send(Message("app_action", """ "action":"init","id":"open" """));
        Pump(() => appWindow.websocketId == "open");
    }

    public static string Message(string method, string result) =>
        $"{{\"jsonrpc\":\"2.0\",\"method\":\"{method}\",\"params\":{{\"subscription\":1,\"result\":{{{result}}}}}}}";

    public void Send(string text) => service.SendAsync(text).Wait();

    /// <summary>Runs frames until done holds; fails after ten seconds.</summary>
    public static void Pump(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
            Engine.Frame();
            Thread.Sleep(5);
        }
    }

    /// <summary>The app window's data file, or null while it is missing or being written.</summary>
    public JsonElement? SavedLayout()
    {
        try
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, appWindow.windowSettings.guid + ".json"))).RootElement;
        }
        catch (Exception ex) when (ex is IOException || ex is JsonException)
        {
            return null;
        }
    }

    public string[] SavedActionWindowTitles() =>
        SavedLayout()?.GetProperty("actionWindows").EnumerateArray().Select(window => window.GetProperty("title").GetString()).ToArray();

    public void Dispose() => SynchronizationContext.SetSynchronizationContext(_testContext);
}
