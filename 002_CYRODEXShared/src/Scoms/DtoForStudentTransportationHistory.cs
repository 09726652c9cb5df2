/*
 * Records one change to a student's transport: the date range and day count, the from and to route
 * and stop, direction, usage type and change status, and who last updated it and when.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentTransportationHistory
{
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    /// <summary>
    /// Stored as given, and nothing here computes it from FromDate and ToDate.
    /// </summary>
    public int TotalNoOfDays { get; set; }
    public string BusRouteStop { get; set; }
    public string UpdatedBy { get; set; }
    public string LastUpdatedDateTime { get; set; }
    public int BusStopId { get; set; }
    public int BusRouteId { get; set; }
    public int ToBusStopId { get; set; }
    public int ToRouteId { get; set; }
    public DirectionType DirectionType { get; set; }
    public TransportationChangeStatus Status { get; set; }
    public TransportationUsesType UsesType { get; set; }
    public string ToBusRouteStop { get; set; }
}
