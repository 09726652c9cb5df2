namespace CYRODEX.Shared.Scoms;

public class DtoForBusRoute
{
    public string OfficeName { get; set; }
    public int RouteId { get; set; }
    public string RouteName { get; set; }
}
