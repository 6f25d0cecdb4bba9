/*
 * Connects the plugin to the host. It loads the saved Configuration, or creates a new one, and
 * builds the config window and the ring overlay, which both read that configuration through this
 * instance. It registers the /hspos command and the UI callbacks, and Dispose removes them again.
 * Each UI frame draws the overlay and then the window system.
 */
using Dalamud.Game.Command;
using Dalamud.Interface.Windowing;
using Dalamud.IoC;
using Dalamud.Plugin;
using Dalamud.Plugin.Services;
using HSPosition.Windows;

namespace HSPosition;

public sealed class Plugin : IDalamudPlugin
{
    /// <summary>
    /// The host sets these through [PluginService] injection, and the constructor, the overlay and
    /// the window all read them through these static properties.
    /// </summary>
    [PluginService] internal static IDalamudPluginInterface PluginInterface { get; private set; } = null!;
    [PluginService] internal static ICommandManager CommandManager { get; private set; } = null!;
    [PluginService] internal static ITargetManager TargetManager { get; private set; } = null!;
    [PluginService] internal static IObjectTable ObjectTable { get; private set; } = null!;
    [PluginService] internal static IGameGui GameGui { get; private set; } = null!;
    [PluginService] internal static IClientState ClientState { get; private set; } = null!;
    [PluginService] internal static IPluginLog Log { get; private set; } = null!;

    private const string CommandName = "/hspos";

    public Configuration Configuration { get; }
    private ConfigWindow ConfigWindow { get; }
    private PositionalOverlay Overlay { get; }
    private readonly WindowSystem WindowSystem = new("HSPosition");

    public Plugin()
    {
        // A missing saved config, or one of another type, falls back to defaults, and the file is
        // only written once a setting changes in the window.
        Configuration = PluginInterface.GetPluginConfig() as Configuration ?? new Configuration();

        ConfigWindow = new ConfigWindow(this);
        // The overlay is not a Window, so it is drawn straight from OnDraw and never added to
        // WindowSystem.
        Overlay = new PositionalOverlay(this);
        WindowSystem.AddWindow(ConfigWindow);

        CommandManager.AddHandler(CommandName, new CommandInfo(OnCommand)
        {
            HelpMessage = "Open HSPosition configure (ring color, placement, thickness)"
        });

        PluginInterface.UiBuilder.Draw += OnDraw;
        PluginInterface.UiBuilder.OpenConfigUi += ToggleConfigUi;

        Log.Information("HSPosition loaded: target ground ring shows front/flank/rear position.");
    }

    public void Dispose()
    {
        // Detaches exactly the handlers the constructor attached, so no draw, open or command
        // callback reaches a disposed plugin.
        PluginInterface.UiBuilder.Draw -= OnDraw;
        PluginInterface.UiBuilder.OpenConfigUi -= ToggleConfigUi;
        WindowSystem.RemoveAllWindows();
        CommandManager.RemoveHandler(CommandName);
    }

    private void ToggleConfigUi() => ConfigWindow.Toggle();

    /// <summary>
    /// Arguments are ignored, and the command toggles the same window as the host's open-config
    /// button.
    /// </summary>
    private void OnCommand(string command, string args)
    {
        ConfigWindow.Toggle();
    }

    private void OnDraw()
    {
        Overlay.Draw();
        WindowSystem.Draw();
    }
}
