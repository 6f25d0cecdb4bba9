// Stands in for Dalamud and the game, which cannot run here: one host plays every service that
// HSPosition asks for, loads the plugin as Dalamud does, keeps its settings file, takes chat lines,
// holds the target and the player, and draws frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Reflection;
using Dalamud.Bindings.ImGui;
using Dalamud.Configuration;
using Dalamud.Game.ClientState.Objects.SubKinds;
using Dalamud.Game.ClientState.Objects.Types;
using Dalamud.Game.Command;
using Dalamud.Interface;
using Dalamud.IoC;
using Dalamud.Plugin;
using Dalamud.Plugin.Services;
using Newtonsoft.Json;

namespace Dalamud;

public sealed class PluginHost(string settingsPath)
    : IDalamudPluginInterface, IUiBuilder, ICommandManager, ITargetManager, IObjectTable, IGameGui, IClientState, IPluginLog
{
    // The type name goes into the file, so the read gives back the plugin's own configuration class.
    private static readonly JsonSerializerSettings Json = new()
    {
        TypeNameHandling = TypeNameHandling.Objects,
        Formatting = Formatting.Indented,
    };

    private readonly Dictionary<string, CommandInfo> commands = [];

    public event Action? Draw;

    public event Action? OpenConfigUi;

    public IUiBuilder UiBuilder => this;

    public IGameObject? Target { get; set; }

    public IPlayerCharacter? LocalPlayer { get; set; }

    /// <summary>Sets each static [PluginService] property of the plugin to this host, then makes the plugin.</summary>
    public T Load<T>() where T : IDalamudPlugin
    {
        foreach (var property in typeof(T).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (property.IsDefined(typeof(PluginServiceAttribute)))
                property.SetValue(null, this);
        }

        return Activator.CreateInstance<T>();
    }

    public IPluginConfiguration? GetPluginConfig() =>
        File.Exists(settingsPath)
            ? JsonConvert.DeserializeObject<IPluginConfiguration>(File.ReadAllText(settingsPath), Json)
            : null;

    public void SavePluginConfig(IPluginConfiguration? config) =>
        File.WriteAllText(settingsPath, JsonConvert.SerializeObject(config, Json));

    public bool AddHandler(string command, CommandInfo info) => commands.TryAdd(command, info);

    public bool RemoveHandler(string command) => commands.Remove(command);

    /// <summary>Types a chat line such as "/hspos some args"; false when no such command is registered.</summary>
    public bool Chat(string line)
    {
        var parts = line.Split(' ', 2);
        if (!commands.TryGetValue(parts[0], out var info))
        {
            Console.WriteLine($"{parts[0]} is not a registered command.");
            return false;
        }

        info.Handler(parts[0], parts.Length > 1 ? parts[1] : "");
        return true;
    }

    /// <summary>Presses the plugin's settings button in the plugin list.</summary>
    public void OpenSettings() => OpenConfigUi?.Invoke();

    public void DrawFrame()
    {
        ImGui.NewFrame();
        Draw?.Invoke();
    }

    /// <summary>A fixed top-down camera: 1920x1080, world origin at the centre, 100 px a yalm, +X right, +Z down.</summary>
    public bool WorldToScreen(Vector3 worldPos, out Vector2 screenPos)
    {
        screenPos = new Vector2(960 + worldPos.X * 100, 540 + worldPos.Z * 100);
        return screenPos.X is >= 0 and <= 1920 && screenPos.Y is >= 0 and <= 1080;
    }

    public void Information(string messageTemplate, params object[] values) =>
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, messageTemplate, values));
}
