namespace CYRODEX.Shared.Scoms;

public class DtoForBusStop
{
    public int BusStopID { get; set; }
    public string BusStopName { get; set; }
}
