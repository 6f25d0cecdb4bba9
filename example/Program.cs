// Plays the game's and the host's part for HSPosition: loads the plugin through the stand-in host,
// then takes one event a line from standard input until it ends, and unloads the plugin.
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using Dalamud;
using Dalamud.Bindings.ImGui;
using Dalamud.Game.ClientState.Objects.Types;
using HSPosition;

const string Events = """
    Events, one a line:
      player X Y Z           the local player stands at X Y Z
      target X Y Z R         the player targets an enemy at X Y Z facing R radians (0 faces +Z)
      target                 the target is cleared
      /COMMAND ARGS          typed into the chat, for example /hspos
      settings               the plugin's settings button in the plugin list is pressed
      set LABEL = VALUE      VALUE (true/false, a number, or r,g,b,a) is typed into the control LABEL
      press LABEL            the settings button LABEL is pressed
      frame                  one frame is drawn and printed
    """;

// The settings file is the first command-line argument, or HSPosition.json in the working
// directory. The host reads it when the plugin asks for its configuration and overwrites it on
// each save.
var host = new PluginHost(args.Length > 0 ? args[0] : "HSPosition.json");
// Load sets every static [PluginService] property of Plugin to the host before constructing it, so
// the plugin's constructor can already use the services.
var plugin = host.Load<Plugin>();

while (Console.ReadLine() is { } line)
{
    // Splitting drops empty words, so runs of spaces between numbers are harmless.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Numbers parse with the invariant culture, so "1.5" works in any locale. Any word that fails
    // to parse becomes NaN, and the player and target branches reject NaN, so "player 1 x 2" falls
    // through to printing Events.
    var numbers = words.Skip(1).Select(w => float.TryParse(w, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
    // A "set" line needs " = " after a non-empty label: in "set a = 1" the index is 5, so the
    // label is line[4..5] = "a". The value starts three characters later.
    if (line.StartsWith('/'))
        host.Chat(line);
    else if (words is ["player", _, _, _] && !numbers.Any(float.IsNaN))
        host.LocalPlayer = new GameObject(new Vector3(numbers[0], numbers[1], numbers[2]));
    else if (words is ["target", _, _, _, _] && !numbers.Any(float.IsNaN))
        host.Target = new GameObject(new Vector3(numbers[0], numbers[1], numbers[2]), numbers[3]);
    else if (words is ["target"])
        host.Target = null;
    else if (words is ["settings"])
        host.OpenSettings();
    else if (words is ["set", ..] && line.IndexOf(" = ", StringComparison.Ordinal) is var equals and > 4)
        ImGui.Input[line[4..equals]] = line[(equals + 3)..];
    else if (words is ["press", _, ..])
        ImGui.Pressed.Add(line[6..]);
    else if (words is ["frame"])
    {
        // DrawFrame clears the previous frame's record before raising Draw, so the segments and
        // Shown hold only this frame.
        host.DrawFrame();
        // Points are screen pixels from the host's camera, so world (x, z) lands at (960 + 100x,
        // 540 + 100z).
        var lines = ImGui.GetBackgroundDrawList().Lines;
        Console.WriteLine($"ring: {lines.Count} segments");
        // Colours print as packed 0xAABBGGRR, so opaque blue (0,0,1,1) prints as 0xFFFF0000.
        foreach (var (from, to, color, thickness) in lines)
            Console.WriteLine(FormattableString.Invariant($"  ({from.X:0.#},{from.Y:0.#})-({to.X:0.#},{to.Y:0.#}) 0x{color:X8} {thickness:0.##}"));
        foreach (var shown in ImGui.Shown)
            Console.WriteLine(shown);
    }
    else
        Console.WriteLine(Events);
}

plugin.Dispose();
