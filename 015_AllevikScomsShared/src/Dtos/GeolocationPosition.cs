/*
 * Models a position reading in the JSON shape it arrives in: a coords object and a timestamp.
 * JsonPropertyName binds each property to its camelCase key. Latitude and longitude are required
 * doubles. Altitude, accuracy, altitude accuracy, heading and speed are nullable, so a reading
 * without them deserializes with nulls rather than zeros.
 */
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos
{
        public class GeolocationPosition
        {
            [JsonPropertyName("coords")]
            public GeolocationCoordinates Coordinates { get; set; }

            [JsonPropertyName("timestamp")]
            public long TimeStamp { get; set; }
        }

        public class GeolocationCoordinates
        {
            [JsonPropertyName("latitude")]
            public double Latitude { get; set; }

            [JsonPropertyName("longitude")]
            public double Longitude { get; set; }

            [JsonPropertyName("altitude")]
            public double? Altitude { get; set; }

            [JsonPropertyName("accuracy")]
            public double? Accuracy { get; set; }

            [JsonPropertyName("altitudeAccuracy")]
            public double? AltitudeAccuracy { get; set; }

            [JsonPropertyName("heading")]
            public double? Heading { get; set; }

            [JsonPropertyName("speed")]
            public double? Speed { get; set; }
        }
}
