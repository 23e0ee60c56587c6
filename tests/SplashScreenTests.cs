/*
 * Drives the splash screen with download_progress messages. One test sends them over the socket
 * and pumps frames until the bar moves. The other passes a parsed message straight to the client's
 * handler. Text set during progress is expected to stay after completion, while completion with no
 * earlier progress leaves the screen blank.
 */
using System.Text.Json;
using Xunit;

public class SplashScreenTests
{
    [Fact]
    public void Shows_progress_and_keeps_it_on_completion()
    {
        using var scene = new Scene();
        var splashScreen = scene.gameManager.splashScreenController;
        scene.Send(Scene.Message("download_progress", """ "app_id":"a1","app_name":"chrome","percentage":42.5,"container_version":"v.1.2","status":"InProgress" """));
        // 42.5 percent is expected as a fill of 0.425, the percentage over 100.
        Scene.Pump(() => splashScreen.progressBar.fillAmount == 0.425f);
        Assert.Equal("Downloading Chrome", splashScreen.loadingText.text);
        Assert.Equal("Version 1.2", splashScreen.versionText.text);

        scene.Send(Scene.Message("download_progress", """ "app_id":"a1","app_name":"chrome","percentage":100,"container_version":"v.1.2","status":"Completed" """));
        Scene.Pump(() => splashScreen.progressBar.fillAmount == 1);
        Assert.Equal("Downloading Chrome", splashScreen.loadingText.text);
    }

    [Fact]
    public void Completion_without_progress_before_it_resets_the_splash_screen()
    {
        using var scene = new Scene();
        var splashScreen = scene.gameManager.splashScreenController;
        string completed = Scene.Message("download_progress", """ "app_name":"chrome","percentage":100,"container_version":"v.1.2","status":"Completed" """);
        // Called directly, so the assertions below run without pumping any frame.
        scene.gameManager.webSocketClient.HandleDownloadProgress(JsonSerializer.Deserialize<JsonRpcWebsocketResponse>(completed));
        Assert.Equal("", splashScreen.loadingText.text);
        Assert.Equal("", splashScreen.versionText.text);
        Assert.Equal(0, splashScreen.progressBar.fillAmount);
    }
}
