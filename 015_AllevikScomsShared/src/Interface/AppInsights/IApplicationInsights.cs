/*
 * Declares the telemetry calls a client can make, each returning a Task: setting or clearing the
 * signed-in user context, tracking events, page views, traces, metrics, exceptions and
 * dependencies, and flushing.
 */
using Allevik.Scoms.Shared.Dtos.AppInsights;

namespace Allevik.Scoms.Shared.Interface.AppInsights;

public interface IApplicationInsights
{
    Task AddTelemetryInitializer(TelemetryItem telemetryItem);
    Task ClearAuthenticatedUserContext();
    /// <summary>
    /// accountId and storeInCookie default to null and false, so a caller can pass just the user
    /// id.
    /// </summary>
    Task SetAuthenticatedUserContext(string authenticatedUserId, string? accountId = null, bool storeInCookie = false);
    Task TrackEvent(string eventName);
    Task TrackPageView(string pageName);
    Task TrackPageViewPerformance(string pageName, string url);
    Task TrackException(Exception ex);
    Task TrackTrace(string message);
    Task TrackMetric(string metricName, double average);
    Task TrackDependencyData(string absoluteUrl, int responseCode, string method, string id);
    Task StartTrackPage(string pageName);
    Task StartTrackEvent(string eventName);
    Task Flush();
}
