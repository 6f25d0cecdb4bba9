// Stands in for Dalamud's ImGui bindings and windows, which draw inside the game and cannot run here.
// Nothing is drawn: each frame keeps, in order, what the windows showed and the lines of the
// background draw list, and the host types into the controls through Input and Pressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Dalamud.Bindings.ImGui;

namespace Dalamud.Bindings.ImGui
{
    public enum ImGuiWindowFlags { AlwaysAutoResize = 1 }

    public enum ImGuiColorEditFlags { AlphaBar = 1 }

    public class ImDrawList
    {
        public List<(Vector2 From, Vector2 To, uint Color, float Thickness)> Lines { get; } = [];

        public void AddLine(Vector2 from, Vector2 to, uint color, float thickness) => Lines.Add((from, to, color, thickness));
    }

    public static class ImGui
    {
        private static readonly ImDrawList Background = new();

        /// <summary>What the windows showed this frame, a line each.</summary>
        public static List<string> Shown { get; } = [];

        /// <summary>Values typed into controls by label (true/false, a number, or r,g,b,a), each taken once.</summary>
        public static Dictionary<string, string> Input { get; } = [];

        /// <summary>Labels of buttons pressed, each taken once.</summary>
        public static HashSet<string> Pressed { get; } = [];

        public static void NewFrame()
        {
            Shown.Clear();
            Background.Lines.Clear();
        }

        public static ImDrawList GetBackgroundDrawList() => Background;

        public static void Separator() { }

        public static void Spacing() { }

        public static void Text(string text) => Shown.Add(text);

        public static void TextWrapped(string text) => Shown.Add(text);

        public static bool Button(string label)
        {
            Shown.Add($"[{label}]");
            return Pressed.Remove(label);
        }

        public static bool Checkbox(string label, ref bool value) => Control(label, ref value, bool.Parse);

        public static bool SliderFloat(string label, ref float value, float min, float max, string format) =>
            Control(label, ref value, s => Math.Clamp(float.Parse(s, CultureInfo.InvariantCulture), min, max));

        public static bool SliderInt(string label, ref int value, int min, int max) =>
            Control(label, ref value, s => Math.Clamp(int.Parse(s, CultureInfo.InvariantCulture), min, max));

        public static bool ColorEdit4(string label, ref Vector4 color, ImGuiColorEditFlags flags) =>
            Control(label, ref color, s =>
            {
                var c = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                return new Vector4(c[0], c[1], c[2], c[3]);
            });

        /// <summary>Packs RGBA in 0..1 as 0xAABBGGRR.</summary>
        public static uint ColorConvertFloat4ToU32(Vector4 color)
        {
            static uint Channel(float c) => (uint)MathF.Round(Math.Clamp(c, 0f, 1f) * 255f);
            return Channel(color.X) | Channel(color.Y) << 8 | Channel(color.Z) << 16 | Channel(color.W) << 24;
        }

        private static bool Control<T>(string label, ref T value, Func<string, T> parse)
        {
            bool changed = Input.Remove(label, out var typed);
            if (changed)
                value = parse(typed!);
            Shown.Add($"{label}: " + (value is Vector4 c
                ? FormattableString.Invariant($"{c.X},{c.Y},{c.Z},{c.W}")
                : Convert.ToString(value, CultureInfo.InvariantCulture)));
            return changed;
        }
    }
}

namespace Dalamud.Interface.Windowing
{
    public abstract class Window
    {
        protected Window(string name, ImGuiWindowFlags flags)
        {
            WindowName = name;
        }

        public string WindowName { get; }

        public bool IsOpen { get; set; }

        public void Toggle() => IsOpen = !IsOpen;

        public abstract void Draw();
    }

    public class WindowSystem(string name)
    {
        private readonly List<Window> windows = [];

        public void AddWindow(Window window) => windows.Add(window);

        public void RemoveAllWindows() => windows.Clear();

        /// <summary>Draws each open window under its name.</summary>
        public void Draw()
        {
            foreach (var window in windows.Where(w => w.IsOpen))
            {
                ImGui.Shown.Add($"== {name}: {window.WindowName} ==");
                window.Draw();
            }
        }
    }
}
