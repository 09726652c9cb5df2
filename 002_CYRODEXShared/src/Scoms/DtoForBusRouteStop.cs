/*
 * Links a bus stop to a route for an office and year, with pick-up and drop times and a fee.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusRouteStop
{
    public short BusStopId { get; set; }
    public short RouteId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int Id { get; set; }
    public System.DateTime PickUpTime { get; set; }
    public System.DateTime DropTime { get; set; }
    /// <summary>
    /// Decimal, so fee amounts are held exactly without binary rounding.
    /// </summary>
    public decimal Fee { get; set; }
    public int RouteStopId { get; set; }
    public string BusRouteStop { get; set; }
    public string BusStopName { get; set; }
}
