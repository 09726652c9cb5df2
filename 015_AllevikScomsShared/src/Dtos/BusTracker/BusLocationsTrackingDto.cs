/*
 * Holds one recorded bus position tied to a tracking session through BusTrackingId. Coordinates
 * are strings here, unlike the doubles in GeolocationCoordinates, so copying between them needs a
 * conversion.
 */
using CYRODEX.Shared.Tenant;

namespace Allevik.Scoms.Shared.Dtos.BusTracker
{
    public class BusLocationsTrackingDto : ClientTenant
    {
        public int BusLocationsTrackingId { get; set; }


        public int BusTrackingId { get; set; }


        public string Latitude { get; set; }


        public string Longitude { get; set; }


        public DateTime RecordedAt { get; set; }
    }
}
