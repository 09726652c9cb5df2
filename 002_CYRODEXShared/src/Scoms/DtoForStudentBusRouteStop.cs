/*
 * Describes a request to set or change a student's bus stop and route: the current stop and route,
 * the target ones in ToBusStopId and ToRouteId, the usage type, and the change status.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentBusRouteStop: ClientTenant
{
    public int StudentId { get; set; }
    public short BusStopId { get; set; }
    public short ToBusStopId { get; set; }
    public TransportationUsesType UsesType { get; set; }
    public short BusRouteId { get; set; }
    public short ToRouteId { get; set; }
    public int LastUpdatedBy { get; set; }
    public TransportationChangeStatus ChangeStatus { get; set; }
    /// <summary>
    /// Defaults to Both when the caller does not set a direction.
    /// </summary>
    public DirectionType DirectionType { get; set; } = DirectionType.Both;
}
