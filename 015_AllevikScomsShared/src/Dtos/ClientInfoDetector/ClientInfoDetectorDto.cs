namespace Allevik.Scoms.Shared.Dtos.ClientInfoDetector;

/// <summary>
/// What the page's detectClientInfo script reports about the device; sent, encrypted, with the
/// login and token refresh.
/// </summary>
public class ClientInfoDetectorDto
{
    public string? UserAgent { get; set; }
    public string? Browser { get; set; }
    public string? OperatingSystem { get; set; }
    public string? DeviceType { get; set; }
}
