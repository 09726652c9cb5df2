/*
 * Minimal bus stop entry made of a short id and its name.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusStop
{
    public short BusStopID { get; set; }
    public string BusStopName { get; set; }
}
