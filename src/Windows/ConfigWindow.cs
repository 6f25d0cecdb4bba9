/*
 * Edits the shared Configuration live through ImGui controls. Each control copies the current
 * value into a local, and only when ImGui reports a change is the value written back and the whole
 * config saved. The overlay reads the same object, so an edit shows on its next frame.
 */
using System.Numerics;
using Dalamud.Bindings.ImGui;
using Dalamud.Interface.Windowing;

namespace HSPosition.Windows;

public class ConfigWindow : Window
{
    private readonly Plugin plugin;

    public ConfigWindow(Plugin plugin)
        : base("HSPosition Configure", ImGuiWindowFlags.AlwaysAutoResize)
    {
        this.plugin = plugin;
    }

    public override void Draw()
    {
        var cfg = plugin.Configuration;

        bool enabled = cfg.Enabled;
        // ImGui needs a ref to a variable, and properties cannot be passed by ref, so every
        // setting uses this copy, edit and write-back pattern.
        if (ImGui.Checkbox("Enable ground ring", ref enabled))
        {
            cfg.Enabled = enabled;
            Save();
        }

        ImGui.Separator();
        ImGui.Text("Ring placement and thickness");
        ImGui.Spacing();
        ImGui.TextWrapped("The game's target ring cannot be recolored by plugins. We draw a colored ring on top of it.");

        // The preset radius of 2.4 is not the same as the 2.5 default in Configuration, so
        // pressing it changes the ring even on a fresh config.
        if (ImGui.Button("Match game ring size"))
        {
            cfg.RingRadius = 2.4f;
            cfg.RingThickness = 2.5f;
            cfg.RingSegments = 64;
            Save();
        }

        ImGui.Spacing();
        float radius = cfg.RingRadius;
        if (ImGui.SliderFloat("Ring radius (yalms)", ref radius, 1f, 8f, "%.1f"))
        {
            cfg.RingRadius = radius;
            Save();
        }

        float thickness = cfg.RingThickness;
        if (ImGui.SliderFloat("Ring line thickness", ref thickness, 1f, 12f, "%.0f"))
        {
            cfg.RingThickness = thickness;
            Save();
        }

        int segments = cfg.RingSegments;
        // The slider's floor is 16, while the overlay clamps segments to 8–128, so counts below 16
        // can only come from the saved file.
        if (ImGui.SliderInt("Ring segments", ref segments, 16, 128))
        {
            cfg.RingSegments = segments;
            Save();
        }

        ImGui.Separator();
        ImGui.Text("Positional angle (if colors feel offset)");
        ImGui.Spacing();

        float offset = cfg.AngleOffsetDegrees;
        // The overlay wraps the final angle into ±180 degrees, so an offset of 270 behaves like
        // −90.
        if (ImGui.SliderFloat("Angle offset (degrees)", ref offset, 0f, 360f, "%.0f"))
        {
            cfg.AngleOffsetDegrees = offset;
            Save();
        }

        bool invert = cfg.InvertAngle;
        if (ImGui.Checkbox("Invert angle (mirror front/rear)", ref invert))
        {
            cfg.InvertAngle = invert;
            Save();
        }

        ImGui.Separator();
        ImGui.Text("Ring colors (Front / Flank / Rear)");
        ImGui.Spacing();

        var front = cfg.ColorFront;
        if (ImGui.ColorEdit4("Front", ref front, ImGuiColorEditFlags.AlphaBar))
        {
            cfg.ColorFront = front;
            Save();
        }

        var flank = cfg.ColorFlank;
        if (ImGui.ColorEdit4("Flank", ref flank, ImGuiColorEditFlags.AlphaBar))
        {
            cfg.ColorFlank = flank;
            Save();
        }

        var rear = cfg.ColorRear;
        if (ImGui.ColorEdit4("Rear", ref rear, ImGuiColorEditFlags.AlphaBar))
        {
            cfg.ColorRear = rear;
            Save();
        }

        ImGui.Separator();
        ImGui.TextWrapped("Our ring is drawn on top of the game's target ring and changes color by your positional (Front / Flank / Rear). Use 'Match game ring size' so they align.");
    }

    private void Save()
    {
        // Persists the whole config on every reported change, which includes each frame a slider
        // is being dragged.
        Plugin.PluginInterface.SavePluginConfig(plugin.Configuration);
    }
}
