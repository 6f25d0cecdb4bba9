// Stands in for Dalamud and the game, which cannot run here: the types that HSPosition takes from
// Dalamud, with only the members it calls. PluginHost plays every service.
using System;
using System.Numerics;
using Dalamud.Configuration;
using Dalamud.Game.ClientState.Objects.SubKinds;
using Dalamud.Game.ClientState.Objects.Types;
using Dalamud.Game.Command;
using Dalamud.Interface;

namespace Dalamud.Configuration
{
    public interface IPluginConfiguration
    {
        int Version { get; set; }
    }
}

namespace Dalamud.IoC
{
    /// <summary>Marks a static property of a plugin that the host sets to its service before the plugin is made.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PluginServiceAttribute : Attribute;
}

namespace Dalamud.Interface
{
    public interface IUiBuilder
    {
        event Action? Draw;
        event Action? OpenConfigUi;
    }
}

namespace Dalamud.Plugin
{
    public interface IDalamudPlugin : IDisposable;

    public interface IDalamudPluginInterface
    {
        IUiBuilder UiBuilder { get; }
        IPluginConfiguration? GetPluginConfig();
        void SavePluginConfig(IPluginConfiguration? config);
    }
}

namespace Dalamud.Plugin.Services
{
    public interface ICommandManager
    {
        bool AddHandler(string command, CommandInfo info);
        bool RemoveHandler(string command);
    }

    public interface ITargetManager
    {
        IGameObject? Target { get; }
    }

    public interface IObjectTable
    {
        IPlayerCharacter? LocalPlayer { get; }
    }

    public interface IGameGui
    {
        bool WorldToScreen(Vector3 worldPos, out Vector2 screenPos);
    }

    public interface IClientState;

    public interface IPluginLog
    {
        void Information(string messageTemplate, params object[] values);
    }
}

namespace Dalamud.Game.Command
{
    public class CommandInfo(Action<string, string> handler)
    {
        /// <summary>Called with the command and the rest of the chat line.</summary>
        public Action<string, string> Handler { get; } = handler;
        public string HelpMessage { get; set; } = "";
    }
}

namespace Dalamud.Game.ClientState.Objects.Types
{
    public interface IGameObject
    {
        nint Address { get; }
        Vector3 Position { get; }
        float Rotation { get; }
    }

    /// <summary>What the host puts in the game: a live object (address not zero); rotation 0 faces +Z.</summary>
    public record GameObject(Vector3 Position, float Rotation = 0) : IPlayerCharacter
    {
        public nint Address => 1;
    }
}

namespace Dalamud.Game.ClientState.Objects.SubKinds
{
    public interface IPlayerCharacter : IGameObject;
}
