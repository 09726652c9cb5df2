namespace Allevik.Scoms.Shared.Dtos.AppInsights;

/// <summary>
/// Values stamped on every telemetry item sent after it is added as an initializer.
/// </summary>
public class TelemetryItem
{
    public Dictionary<string, object?> Tags { get; set; } = new();
    public Dictionary<string, object?> Data { get; set; } = new();
}
