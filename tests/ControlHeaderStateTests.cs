/*
 * Checks how a control bar's look follows the mouse. Each move sets Input.mousePosition and runs
 * one frame, so code that runs in Update sees the new point. The assertions then read each bar's
 * ControlWindowState.
 */
using UnityEngine;
using Xunit;

public class ControlHeaderStateTests
{
    // The action window is at (200, 0, 0), 100 by 50, so its control bar spans y 20 to 30.
    private static ControlWindowUi OpenActionWindowBar(Scene scene) =>
        scene.OpenActionWindow("Search", new Vector3(200, 0, 0)).controlWindow.controlWindowUi;

    /// <summary>
    /// One frame per move, so each assertion sees the result of exactly one update.
    /// </summary>
    private static void MoveMouse(float x, float y)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Engine.Frame();
    }

    [Fact]
    public void Highlights_the_bar_under_the_mouse_and_puts_it_back_when_the_mouse_leaves()
    {
        using var scene = new Scene();
        var bar = OpenActionWindowBar(scene);
        var nextBar = scene.OpenActionWindow("Notes", new Vector3(300, 0, 0)).controlWindow.controlWindowUi;
        var appBar = scene.appWindow.controlWindow.controlWindowUi;
        MoveMouse(0, 0);
        Assert.Equal((ControlWindowState.Default, ControlWindowState.Default), (appBar.controlWindowState, bar.controlWindowState));
        // With the camera at (0, 0, -10), the ray starts at (210, 25); that point lies in the
        // Search bar, which spans x 150 to 250 and y 20 to 30.
        MoveMouse(210, 25);
        Assert.Equal(ControlWindowState.Hovered, bar.controlWindowState);
        // Straight onto the bar beside it.
        MoveMouse(290, 25);
        // The Notes bar is centred at x 300 and spans x 250 to 350, so (290, 25) hits it and
        // misses Search, which must drop back to Default in the same frame.
        Assert.Equal((ControlWindowState.Default, ControlWindowState.Hovered), (bar.controlWindowState, nextBar.controlWindowState));
        // (200, 0) is below both bars and the app bar, which spans y 145 to 155, so no bar is hit.
        MoveMouse(200, 0);
        Assert.Equal(ControlWindowState.Default, nextBar.controlWindowState);
    }

    [Fact]
    public void Leaving_the_bar_while_a_rule_holds_a_window_shows_it_selected()
    {
        using var scene = new Scene();
        var bar = OpenActionWindowBar(scene);
        MoveMouse(210, 25);
        // With the mouse rules holding a window, leaving the bar is expected to give Selected
        // instead of Default.
        scene.gameManager.mouseWindowRules.activeWindow = scene.appWindow;
        MoveMouse(200, 0);
        Assert.Equal(ControlWindowState.Selected, bar.controlWindowState);
    }
}
