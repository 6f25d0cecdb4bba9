using System;
using System.Numerics;
using Dalamud.Bindings.ImGui;
using Dalamud.Game.ClientState.Objects.SubKinds;
using Dalamud.Plugin.Services;

namespace HSPosition;

/// <summary>
/// Draws an approximate-radius ring at the target's position, changing color by
/// front/flank/rear positional. Color is drawn on top of the game's target ring
/// (game ring cannot be recolored by plugins).
/// </summary>
public class PositionalOverlay
{
    private readonly Plugin plugin;

    public PositionalOverlay(Plugin plugin)
    {
        this.plugin = plugin;
    }

    public void Draw()
    {
        if (!plugin.Configuration.Enabled)
            return;

        var target = Plugin.TargetManager.Target;
        if (target == null || target.Address == IntPtr.Zero)
            return;

        var local = Plugin.ObjectTable.LocalPlayer;
        if (local == null || local.Address == IntPtr.Zero)
            return;

        var targetPos = target.Position;
        var targetRot = target.Rotation;
        var playerPos = local.Position;

        var positional = GetPositional(targetPos, targetRot, playerPos);
        var color = GetColor(positional);

        DrawGroundRing(targetPos, color);
    }

    private Positional GetPositional(Vector3 targetPos, float targetRot, Vector3 playerPos)
    {
        // Offsets run from the target to the player on the ground plane; height (Y) is ignored.
        float dx = playerPos.X - targetPos.X;
        float dz = playerPos.Z - targetPos.Z;
        // Player and target on the same spot have no direction, so this counts as front rather
        // than letting Atan2 return an arbitrary angle.
        if (MathF.Abs(dx) < 1e-5f && MathF.Abs(dz) < 1e-5f)
            return Positional.Front;

        // Atan2(dx, dz) measures from +Z toward +X, the same convention the ring uses (sin for X,
        // cos for Z), so 0 means straight ahead of the target once its rotation is subtracted.
        float angle = MathF.Atan2(dx, dz) - targetRot;
        if (plugin.Configuration.InvertAngle)
            angle = MathF.PI - angle;

        // Inverting mirrors the heading across the target's sides, so front and rear swap and flanks
        // stay flanks; the offset is applied after the mirror, so it is not mirrored itself.
        angle += plugin.Configuration.AngleOffsetDegrees * (MathF.PI / 180f);
        while (angle > MathF.PI) angle -= 2f * MathF.PI;
        while (angle < -MathF.PI) angle += 2f * MathF.PI;

        // Example: a wrapped angle of -2.0 rad gives about 114.6 degrees, which falls in the flank
        // band.
        float absAngle = MathF.Abs(angle * (180f / MathF.PI));
        // The game's four quarters: front within 45 degrees of the heading, each flank from 45 to
        // 135 degrees, and rear the remaining 90 degrees (±45 from behind).
        if (absAngle <= 45f)
            return Positional.Front;
        if (absAngle <= 135f)
            return Positional.Flank;
        return Positional.Rear;
    }

    private uint GetColor(Positional p)
    {
        // The default arm only catches values outside the enum and shows them as front.
        Vector4 v = p switch
        {
            Positional.Front => plugin.Configuration.ColorFront,
            Positional.Flank => plugin.Configuration.ColorFlank,
            Positional.Rear => plugin.Configuration.ColorRear,
            _ => plugin.Configuration.ColorFront
        };
        return ImGui.ColorConvertFloat4ToU32(v);
    }

    private void DrawGroundRing(Vector3 worldCenter, uint color)
    {
        var gameGui = Plugin.GameGui;
        float radius = plugin.Configuration.RingRadius;
        // The clamp guards against a hand-edited config; the slider itself allows only 16 to 128.
        int segments = Math.Clamp(plugin.Configuration.RingSegments, 8, 128);
        // Thickness never drops below one pixel, whatever the saved value is.
        float thickness = MathF.Max(1f, plugin.Configuration.RingThickness);

        for (int i = 0; i < segments; i++)
        {
            float a0 = (i / (float)segments) * 2f * MathF.PI;
            float a1 = ((i + 1) / (float)segments) * 2f * MathF.PI;

            var p0 = worldCenter + new Vector3(radius * MathF.Sin(a0), 0, radius * MathF.Cos(a0));
            var p1 = worldCenter + new Vector3(radius * MathF.Sin(a1), 0, radius * MathF.Cos(a1));

            // A segment is drawn only when both ends project on screen, so a ring partly behind
            // the camera shows as an open arc.
            if (!gameGui.WorldToScreen(p0, out var s0) || !gameGui.WorldToScreen(p1, out var s1))
                continue;

            // The background draw list puts the ring behind every ImGui window, including the
            // settings window.
            ImGui.GetBackgroundDrawList().AddLine(s0, s1, color, thickness);
        }
    }
}
