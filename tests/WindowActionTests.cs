/*
 * Checks how app_action messages open, close and clear the scene's action windows, and how
 * SetWindowSettings merges values into a window's settings. Most tests send messages through the
 * service and pump frames until the app window's saved data file shows the expected state.
 * SavedLayout reads that file as null while it is missing or half written.
 */
using UnityEngine;
using Xunit;

public class WindowActionTests
{
    /// <summary>
    /// Each open message uses coordinates 20,10 and size 200 by 100; only title, id and active
    /// vary.
    /// </summary>
    private static string Open(string title, string id, bool active) => Scene.Message("app_action",
        $$""" "action":"open","id":"{{id}}","title":"{{title}}","active":{{(active ? "true" : "false")}},"coordinates":[20,10],"size":[200,100,1],"content_resolution":[1280,720],"url":"https://example.org/" """);

    [Fact]
    public void Opens_an_action_window_once_at_the_mouse_and_closes_it_by_title()
    {
        using var scene = new Scene();
        Input.mousePosition = new Vector3(10, 20, 0);
        scene.Send(Open("Search", "w1", true));
        // A repeat of the same id and title must not add a second window, so two titles are
        // expected, not three.
        scene.Send(Open("Search", "w1", true));
        scene.Send(Open("Notes", "w2", true));
        string[] titles = null;
        Scene.Pump(() => (titles = scene.SavedActionWindowTitles())?.Length == 2);
        Assert.Equal(new[] { "Search", "Notes" }, titles);
        var search = scene.appWindow.actionWindows[0];
        // The expected position 30,30 is the mouse at 10,20 plus the coordinates 20,10, and the x
        // scale matches the width 200.
        Assert.Equal((30f, 30f, 0f, 200f), (search.transform.position.x, search.transform.position.y, search.transform.position.z, search.transform.localScale.x));

        // An open message with active false closes the window of that title.
        scene.Send(Open("Search", "w1", false));
        Scene.Pump(() => (titles = scene.SavedActionWindowTitles())?.Length == 1);
        Assert.Equal(new[] { "Notes" }, titles);
        // Unity's overloaded equality makes a destroyed component compare equal to null.
        Assert.True(search == null);
        Assert.True(scene.appWindow.actionWindows[0] != null);
    }

    [Fact]
    public void Search_closes_the_action_windows_and_saves_the_app_window_with_none()
    {
        using var scene = new Scene();
        var actionWindow = scene.OpenActionWindow("Search", new Vector3(0, 0, 0));
        scene.Send(Scene.Message("app_action", """ "action":"search" """));
        Scene.Pump(() => scene.SavedActionWindowTitles() != null);
        Assert.Empty(scene.SavedActionWindowTitles());
        Assert.True(actionWindow == null);
        Assert.True(scene.appWindow != null);
    }

    [Fact]
    public void Close_saves_the_app_window_as_closed_then_closes_every_window_and_the_trackpad()
    {
        using var scene = new Scene();
        var actionWindow = scene.OpenActionWindow("Search", new Vector3(0, 0, 0));
        scene.Send(Scene.Message("app_action", """ "action":"close" """));
        Scene.Pump(() => scene.appWindow == null);
        Scene.Pump(() => scene.SavedLayout() != null);
        Assert.True(scene.SavedLayout().Value.GetProperty("closed").GetBoolean());
        Assert.Empty(scene.SavedActionWindowTitles());
        Assert.True(actionWindow == null);
        Assert.False(scene.gameManager.trackpadWindowRules.enabled);
    }

    [Fact]
    public void SetWindowSettings_keeps_an_existing_app_id_and_the_guid_and_url_when_none_are_given()
    {
        using var scene = new Scene();
        var window = scene.OpenActionWindow("Notes", new Vector3(0, 0, 0));
        window.SetWindowSettings(window, "", "app-1", "", null, "https://example.org/a");
        // Empty guid and url keep the title-based id and the first url, and the existing app id
        // app-1 is not replaced by app-2.
        window.SetWindowSettings(window, "space", "app-2", "", null, "");
        Assert.Equal(("space", "app-1", "Notes", "https://example.org/a", "Notes"),
            (window.windowSettings.workspaceId, window.windowSettings.appId, window.windowSettings.guid, window.windowSettings.url, window.windowSettings.title));

        window.SetWindowSettings(window, "", "", "g2", new[] { 800, 600 }, "https://example.org/b");
        Assert.Equal(("g2", "https://example.org/b", 600), (window.windowSettings.guid, window.windowSettings.url, window.windowSettings.contentResolution[1]));
    }
}
