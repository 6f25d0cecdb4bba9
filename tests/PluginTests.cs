/*
 * Tests the plugin end to end through PluginHost and the recording ImGui. Each test builds a fresh
 * host and plugin over its own temporary settings file. It then drives chat commands, the settings
 * button, typed control values and frames, and checks the ring segments in the background draw
 * list and the text in ImGui.Shown. Frame draws one frame and returns its segments, and
 * ColorWhereThePlayerStands maps the ring's single colour back to one of the three configured
 * colours. Dispose unloads the plugin and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Dalamud;
using Dalamud.Bindings.ImGui;
using Dalamud.Game.ClientState.Objects.Types;
using HSPosition;
using Xunit;

// The host's services and ImGui's record are static, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HSPosition.Tests;

/// <summary>Each test loads the plugin through the stand-in host, with a target at the origin facing +Z.</summary>
public class PluginTests : IDisposable
{
    /// <summary>
    /// This is the heading WindowSystem.Draw writes for each open window: the system name, then the
    /// window name.
    /// </summary>
    private const string WindowTitle = "== HSPosition: HSPosition Configure ==";
    /// <summary>
    /// A new file name for each test, so a reload reads back only this test's own saves.
    /// </summary>
    private readonly string settingsPath = Path.Combine(Path.GetTempPath(), $"hspos-{Guid.NewGuid()}.json");
    private PluginHost host;
    private Plugin plugin;

    public PluginTests()
    {
        (host, plugin) = Load();
        host.Target = new GameObject(Vector3.Zero);
        // Rotation 0 faces +Z, so the player stands 3 yalms in front of the target.
        host.LocalPlayer = new GameObject(new Vector3(0, 0, 3));
    }

    public void Dispose()
    {
        plugin.Dispose();
        File.Delete(settingsPath);
    }

    private Configuration Config => plugin.Configuration;

    private (PluginHost, Plugin) Load()
    {
        var newHost = new PluginHost(settingsPath);
        return (newHost, newHost.Load<Plugin>());
    }

    /// <summary>
    /// The returned list is the same object each frame and is cleared by the next DrawFrame, so
    /// read it before drawing again.
    /// </summary>
    private List<(Vector2 From, Vector2 To, uint Color, float Thickness)> Frame()
    {
        host.DrawFrame();
        return ImGui.GetBackgroundDrawList().Lines;
    }

    private Vector4 ColorWhereThePlayerStands(float x, float z)
    {
        host.LocalPlayer = new GameObject(new Vector3(x, 0, z));
        // Exactly one distinct colour means the whole ring is one colour. Single then fails if no
        // configured colour packs to it.
        uint color = Assert.Single(Frame().Select(line => line.Color).Distinct());
        return new[] { Config.ColorFront, Config.ColorFlank, Config.ColorRear }
            .Single(c => ImGui.ColorConvertFloat4ToU32(c) == color);
    }

    [Fact]
    public void LoadingHooksCommandFrameAndSettingsButtonAndUnloadingUnhooksThem()
    {
        Assert.True(host.Chat("/hspos"));
        Assert.NotEmpty(Frame());
        Assert.Equal(WindowTitle, ImGui.Shown[0]);

        plugin.Dispose();
        // After unloading, /hspos must be gone, and neither the settings button nor a frame may
        // draw a window or ring.
        Assert.False(host.Chat("/hspos"));
        host.OpenSettings();
        Assert.Empty(Frame());
        Assert.Empty(ImGui.Shown);
    }

    [Fact]
    public void CommandAndSettingsButtonEachOpenAndCloseTheWindow()
    {
        foreach (Action toggle in new Action[] { () => host.Chat("/hspos some args"), host.OpenSettings })
        {
            toggle();
            Frame();
            Assert.Contains(WindowTitle, ImGui.Shown);
            // The second call must close the same window; an empty Shown means nothing else writes
            // text.
            toggle();
            Frame();
            Assert.Empty(ImGui.Shown);
        }
    }

    [Fact]
    public void ControlChangesAreSavedAtOnceReadBackAtLoadAndShownByTheRing()
    {
        host.OpenSettings();
        // Typed values are taken once, by the controls drawn in the next frame.
        ImGui.Input["Ring radius (yalms)"] = "4";
        ImGui.Input["Front"] = "0,0,1,1";
        Frame();
        Assert.Contains("Ring radius (yalms): 4", ImGui.Shown);

        // With radius 4, the first segment starts 400 px along +Z from (960,540), at (960,940).
        // The player stands in front, so it takes the front colour (0,0,1,1), packed as
        // 0xFFFF0000.
        var line = Frame()[0];
        Assert.Equal(new Vector2(960, 940), line.From);
        Assert.Equal(0xFFFF0000u, line.Color);

        plugin.Dispose();
        (host, plugin) = Load();
        Assert.Equal(4f, Config.RingRadius);
        Assert.Equal(new Vector4(0, 0, 1, 1), Config.ColorFront);

        host.OpenSettings();
        ImGui.Pressed.Add("Match game ring size");
        Frame();
        Assert.Contains("\"RingRadius\": 2.4,", File.ReadAllText(settingsPath));
    }

    [Fact]
    public void RingTakesTheColourOfThePlayersQuarter()
    {
        // The target faces +Z, so (1,3) is ahead, (5,3) is off to the side and (-1,-3) is behind.
        Assert.Equal(Config.ColorFront, ColorWhereThePlayerStands(1, 3));
        Assert.Equal(Config.ColorFlank, ColorWhereThePlayerStands(5, 3));
        Assert.Equal(Config.ColorRear, ColorWhereThePlayerStands(-1, -3));

        // At π/2 the target faces +X, so (3,0) is ahead.
        host.Target = new GameObject(Vector3.Zero, MathF.PI / 2);
        Assert.Equal(Config.ColorFront, ColorWhereThePlayerStands(3, 0));
    }

    [Fact]
    public void InvertAndOffsetTurnTheQuarters()
    {
        // Inverting swaps ahead and behind, while the side stays flank.
        Config.InvertAngle = true;
        Assert.Equal(Config.ColorFront, ColorWhereThePlayerStands(0, -3));
        Assert.Equal(Config.ColorRear, ColorWhereThePlayerStands(0, 3));
        Assert.Equal(Config.ColorFlank, ColorWhereThePlayerStands(3, 0));

        Config.InvertAngle = false;
        Config.AngleOffsetDegrees = 180;
        Assert.Equal(Config.ColorFront, ColorWhereThePlayerStands(0, -3));
        // With a 90° offset the test expects (3,0) to be rear, and the player on the target itself
        // to count as front.
        Config.AngleOffsetDegrees = 90;
        Assert.Equal(Config.ColorRear, ColorWhereThePlayerStands(3, 0));
        Assert.Equal(Config.ColorFront, ColorWhereThePlayerStands(0, 0));
    }

    [Fact]
    public void NothingIsDrawnWhenDisabledOrWithoutTargetOrPlayer()
    {
        Config.Enabled = false;
        Assert.Empty(Frame());
        Config.Enabled = true;
        host.LocalPlayer = null;
        Assert.Empty(Frame());
        host.LocalPlayer = new GameObject(Vector3.One);
        host.Target = null;
        Assert.Empty(Frame());
    }

    [Fact]
    public void RingFollowsRadiusSegmentsAndThickness()
    {
        Config.RingRadius = 2;
        Config.RingSegments = 32;
        // A thickness of 0 is expected to be drawn as 1, and 2 yalms is 200 px from the centre.
        Config.RingThickness = 0;
        var lines = Frame();
        Assert.Equal(32, lines.Count);
        Assert.All(lines, line => Assert.Equal(200, Vector2.Distance(line.From, new Vector2(960, 540)), 0.01));
        Assert.All(lines, line => Assert.Equal(1f, line.Thickness));

        Config.RingSegments = 4;
        // The count is expected to rise to at least 8 segments and be capped at 128.
        Assert.Equal(8, Frame().Count);
        Config.RingSegments = 500;
        Assert.Equal(128, Frame().Count);

        // The centre moves to x = 1860 px, so part of the 200 px ring lies past the 1920 px edge.
        // There WorldToScreen reports off-screen, and the test expects some but not all of the 128
        // segments.
        host.Target = new GameObject(new Vector3(9, 0, 0));
        Assert.InRange(Frame().Count, 1, 127);
    }
}
