using System;
using System.Numerics;
using Dalamud.Configuration;

namespace HSPosition;

/// <summary>
/// Serialized and saved by Dalamud; Version is there so later formats can tell old files apart.
/// </summary>
[Serializable]
public class Configuration : IPluginConfiguration
{
    public int Version { get; set; } = 1;

    public bool Enabled { get; set; } = true;

    /// <summary>Ring radius in game units (yalms). Match the game's target ring size.</summary>
    public float RingRadius { get; set; } = 2.5f;

    /// <summary>Ring line thickness. Game's is thicker; use 2.5–4 to match.</summary>
    public float RingThickness { get; set; } = 3f;

    /// <summary>Number of segments; more = smoother. 64 matches the game.</summary>
    public int RingSegments { get; set; } = 64;

    /// <summary>
    /// Colors are RGBA in the 0..1 range, turned into packed ImGui colors at draw time.
    /// </summary>
    public Vector4 ColorFront { get; set; } = new(0.2f, 0.8f, 0.2f, 0.85f);   // green

    public Vector4 ColorFlank { get; set; } = new(0.9f, 0.7f, 0.1f, 0.85f);   // yellow

    public Vector4 ColorRear { get; set; } = new(0.9f, 0.2f, 0.2f, 0.85f);    // red

    /// <summary>Rotate the angle that defines front/flank/rear (degrees). 0 = use game default.</summary>
    public float AngleOffsetDegrees { get; set; }

    /// <summary>If true, invert front vs rear for testing.</summary>
    public bool InvertAngle { get; set; }
}
