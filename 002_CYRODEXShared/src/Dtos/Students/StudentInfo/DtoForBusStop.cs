/*
 * Bus stop on one route within an organization, with a Rate held as double rather than decimal.
 */
using System;


namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForBusStop
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        public Guid RouteId { get; set; }
        public string StopName { get; set; } = null!;
        public double Rate { get; set; }
    }
}
