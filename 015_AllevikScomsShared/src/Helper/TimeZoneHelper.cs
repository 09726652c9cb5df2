namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// The API keeps times in UTC; screens show them in the device's time zone.
/// </summary>
public static class TimeZoneHelper
{
    public static DateTime GetLocalTimeFromUtc(DateTime utcDateTime) => DateTime.SpecifyKind(utcDateTime, DateTimeKind.Utc).ToLocalTime();
}
