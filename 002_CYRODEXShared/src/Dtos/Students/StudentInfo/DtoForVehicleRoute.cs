/*
 * Named route scoped to one organization and tied to one vehicle by VehicleId.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForVehicleRoute
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        public Guid VehicleId { get; set; }
        public string RouteName { get; set; } = null!;
    }
}
