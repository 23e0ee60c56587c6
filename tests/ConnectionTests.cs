/*
 * Runs the scene's WebSocket client against the Service stub. Each test sends messages or calls on
 * the client, then lets Scene.Pump wait until the expected effect shows: an init action routed to
 * a window, bad messages skipped, an oversized frame read whole, a message sent, and disconnecting
 * with and without reconnects.
 */
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class ConnectionTests
{
    [Fact]
    public void Connects_and_routes_an_init_action_to_the_active_window()
    {
        using var scene = new Scene();
        // An init action that carries id "socket-1" should end up as the app window's websocketId.
        scene.Send(Scene.Message("app_action", """ "action":"init","id":"socket-1" """));
        Scene.Pump(() => scene.appWindow.websocketId == "socket-1");
    }

    [Fact]
    public void Skips_a_malformed_message_and_handles_the_next()
    {
        using var scene = new Scene();
        // A body that is not JSON and an app_action without an action come first; the test passes
        // only if the client keeps reading after both.
        scene.Send("not json");
        scene.Send(Scene.Message("app_action", """ "id":"no-action" """));
        scene.Send(Scene.Message("download_progress", """ "app_name":"chrome","percentage":10,"status":"InProgress" """));
        // The expected text is the state "Downloading" plus the app name with its first letter
        // raised: "chrome" becomes "Chrome".
        Scene.Pump(() => scene.gameManager.splashScreenController.loadingText.text == "Downloading Chrome");
    }

    [Fact]
    public void Reads_a_message_longer_than_the_receive_buffer()
    {
        using var scene = new Scene();
        string name = new string('a', 2000);
        scene.Send(Scene.Message("download_progress", $$""" "app_name":"{{name}}","percentage":10,"status":"InProgress" """));
        // The 2000-letter name only arrives whole if its parts are joined; the expected text
        // raises the first a to A and keeps the other 1999 letters.
        Scene.Pump(() => scene.gameManager.splashScreenController.loadingText.text == "Downloading A" + name[1..]);
    }

    [Fact]
    public void SendMessageAsync_reaches_the_service()
    {
        using var scene = new Scene();
        scene.WaitUntilOpen();
        Task send = scene.gameManager.webSocketClient.SendMessageAsync("hello");
        Scene.Pump(() => send.IsCompleted);
        // Waits up to 5000 ms for the service to record a text frame.
        Assert.True(scene.service.received.TryTake(out string text, 5000));
        Assert.Equal("hello", text);
    }

    [Fact]
    public void Disconnect_without_auto_reconnect_stays_disconnected()
    {
        using var scene = new Scene();
        scene.gameManager.webSocketClient.SetAutoReconnect(false);
        scene.gameManager.webSocketClient.Disconnect();
        Scene.Pump(() => scene.service.ClientCount == 0);
        Task send = scene.gameManager.webSocketClient.SendMessageAsync("dropped");
        Scene.Pump(() => send.IsCompleted);
        // Gives any reconnect half a second to appear before checking that no client came back.
        Thread.Sleep(500);
        Assert.Equal(0, scene.service.ClientCount);
    }

    [Fact]
    public void Disconnect_while_retrying_ends_the_retries_and_a_later_connect_succeeds()
    {
        using var scene = new Scene();
        scene.WaitUntilOpen();
        var client = scene.gameManager.webSocketClient;
        client.SetAutoReconnect(false);
        client.Disconnect();
        Scene.Pump(() => scene.service.ClientCount == 0);
        // The client is pointed at Scene.FreePort(), where the test expects no service, so
        // ConnectAsync is still retrying when Disconnect is called.
        Task retrying = client.ConnectAsync($"ws://localhost:{Scene.FreePort()}/");
        client.Disconnect();
        Scene.Pump(() => retrying.IsCompleted);
        // Reconnecting to the real address must still work once the retries have ended.
        _ = client.ConnectAsync(scene.gameManager.address);
        Scene.Pump(() => scene.service.ClientCount == 1);
    }
}
