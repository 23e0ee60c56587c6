// Stand-in for the Unity player: loads the project's scripts into the engine stand-in, opens one app
// window as a user would, reads "X Y" lines from standard input as mouse positions, runs about 60
// frames a second and prints a line of what the screen shows whenever it changes.
// Usage: dotnet run --project example [-- ws://localhost:PORT/]
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;

Engine.Load(typeof(GameManager).Assembly);
var gameManager = GameObject.FindWithTag("GameManager").GetComponent<GameManager>();
if (args.Length > 0) gameManager.address = args[0];
_ = gameManager.instantiateWindowController.InstantiateActionWindow("App", new Vector3(0, 0, 0), "app", "https://example.org/", false, new Vector3(400, 300, 1), null);
var appWindow = gameManager.activeWindow;
Console.WriteLine("app window at (0, 0, 0), 400 by 300, camera at (0, 0, -10); type \"X Y\" to move the mouse");

var lines = new ConcurrentQueue<string>();
new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) lines.Enqueue(line); }) { IsBackground = true }.Start();
string shown = "";
while (true)
{
    while (lines.TryDequeue(out var line))
    {
        var xy = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (xy.Length == 2 && float.TryParse(xy[0], out float x) && float.TryParse(xy[1], out float y))
            Input.mousePosition = new Vector3(x, y, 0);
    }
    Engine.Frame();
    var splash = gameManager.splashScreenController;
    var windows = new[] { appWindow }.Concat(appWindow.actionWindows).Where(window => window != null)
        .Select(window => $" | {window.windowSettings.title} at {window.transform.position} bar {window.controlWindow.controlWindowUi.controlWindowState}");
    string screen = $"splash \"{splash.loadingText.text}\" \"{splash.versionText.text}\" bar {splash.progressBar.fillAmount}" + string.Concat(windows);
    if (screen != shown) Console.WriteLine(shown = screen);
    Thread.Sleep(16);
}
