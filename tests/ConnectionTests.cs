using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class ConnectionTests
{
    [Fact]
    public void Connects_and_routes_an_init_action_to_the_active_window()
    {
        using var scene = new Scene();
        scene.Send(Scene.Message("app_action", """ "action":"init","id":"socket-1" """));
        Scene.Pump(() => scene.appWindow.websocketId == "socket-1");
    }

    [Fact]
    public void Skips_a_malformed_message_and_handles_the_next()
    {
        using var scene = new Scene();
        scene.Send("not json");
        scene.Send(Scene.Message("download_progress", """ "app_name":"chrome","percentage":10,"status":"InProgress" """));
        Scene.Pump(() => scene.gameManager.splashScreenController.loadingText.text == "Downloading Chrome");
    }

    [Fact]
    public void SendMessageAsync_reaches_the_service()
    {
        using var scene = new Scene();
        // The service counts the client before the client has read its answer; a round trip shows it is open.
        scene.Send(Scene.Message("app_action", """ "action":"init","id":"open" """));
        Scene.Pump(() => scene.appWindow.websocketId == "open");
        Task send = scene.gameManager.webSocketClient.SendMessageAsync("hello");
        Scene.Pump(() => send.IsCompleted);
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
        Thread.Sleep(500);
        Assert.Equal(0, scene.service.ClientCount);
    }
}
