/*
 * Describes one bus tracking session for a route and a staff member, along with its recorded
 * points. StartTrackingDto is a separate request shape that names only the route and the staff
 * member needed to begin tracking.
 */
using CYRODEX.Shared.Tenant;

namespace Allevik.Scoms.Shared.Dtos.BusTracker
{
    public class BusTrackingDto : ClientTenant
    {
        public int BusTrackingId { get; set; }
        public int RouteId { get; set; }
        public int StaffId { get; set; }
        public string RouteName { get; set; }
        public string StaffName { get; set; }
        public string MobileNo { get; set; }
        public bool IsTracking { get; set; }
        public DateTime CreatedAt { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        /// <summary>
        /// Starts as an empty list, so a session with no recorded points can be looped over without
        /// a null check unless the list is set to null.
        /// </summary>
        public List<BusLocationsTrackingDto> Locations { get; set; } = new List<BusLocationsTrackingDto>();
    }

    public class StartTrackingDto
    {
        public int RouteId { get; set; }
        public int StaffId { get; set; }
    }
}
