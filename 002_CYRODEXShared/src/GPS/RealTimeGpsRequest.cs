/*
 * Names the device ids whose real-time positions are wanted and carries an integer Count; the list
 * is null until assigned.
 */
namespace CYRODEX.Shared.GPS;

public class RealTimeGpsRequest
{
    public System.Collections.Generic.List<string> DeviceIds { get; set; }
    public int Count { get; set; }
}
