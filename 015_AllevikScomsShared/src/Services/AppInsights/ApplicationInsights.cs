/*
 * Each public method forwards exactly one call to a script function on the page through the
 * injected IJSRuntime and awaits it, so any failure on the script side surfaces as an exception
 * from the awaited task. Every call except AddTelemetryInitializer goes to a member of the page's
 * appInsights object; the class keeps no state of its own beyond the runtime.
 */
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Dtos.AppInsights;
using Allevik.Scoms.Shared.Interface.AppInsights;

namespace Allevik.Scoms.Shared.Services.AppInsights;

/// <summary>
/// Sends telemetry through the Application Insights JavaScript SDK loaded by the page (its global
/// appInsights object); the telemetry initializer goes through the page's addTelemetryInitializer.
/// </summary>
public class ApplicationInsights(IJSRuntime jsRuntime) : IApplicationInsights
{
    /// <summary>
    /// The item is handed as it is to the page's own function rather than to appInsights, so its
    /// JSON shape is whatever JS interop serialization makes of TelemetryItem.
    /// </summary>
    public async Task AddTelemetryInitializer(TelemetryItem telemetryItem) =>
        await jsRuntime.InvokeVoidAsync("addTelemetryInitializer", telemetryItem).ConfigureAwait(false);

    public async Task ClearAuthenticatedUserContext() =>
        await jsRuntime.InvokeVoidAsync("appInsights.clearAuthenticatedUserContext").ConfigureAwait(false);

    public async Task SetAuthenticatedUserContext(string authenticatedUserId, string? accountId = null, bool storeInCookie = false) =>
        await jsRuntime.InvokeVoidAsync("appInsights.setAuthenticatedUserContext", authenticatedUserId, accountId, storeInCookie).ConfigureAwait(false);

    /// <summary>
    /// The name goes inside an object, as the SDK's track methods take telemetry objects, while
    /// StartTrackPage and StartTrackEvent below pass the bare name.
    /// </summary>
    public async Task TrackEvent(string eventName) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackEvent", new { name = eventName }).ConfigureAwait(false);

    public async Task TrackPageView(string pageName) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackPageView", new { name = pageName }).ConfigureAwait(false);

    public async Task TrackPageViewPerformance(string pageName, string url) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackPageViewPerformance", new { name = pageName, uri = url }).ConfigureAwait(false);

    /// <summary>
    /// The SDK gets a plain object, not the .NET exception: the type's short name, its message and
    /// its own stack trace, which is null for an exception never thrown; inner exceptions are not
    /// sent.
    /// </summary>
    public async Task TrackException(Exception ex) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackException", new { exception = new { name = ex.GetType().Name, message = ex.Message, stack = ex.StackTrace } }).ConfigureAwait(false);

    public async Task TrackTrace(string message) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackTrace", new { message }).ConfigureAwait(false);

    /// <summary>
    /// Only an average is sent, with no count, minimum or maximum, so each call reports a single
    /// sample.
    /// </summary>
    public async Task TrackMetric(string metricName, double average) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackMetric", new { name = metricName, average }).ConfigureAwait(false);

    /// <summary>
    /// The absolute URL serves as both target and name, the type is always "Fetch", and the HTTP
    /// method travels under properties.
    /// </summary>
    public async Task TrackDependencyData(string absoluteUrl, int responseCode, string method, string id) =>
        await jsRuntime.InvokeVoidAsync("appInsights.trackDependencyData", new { id, target = absoluteUrl, name = absoluteUrl, responseCode, type = "Fetch", properties = new { method } }).ConfigureAwait(false);

    public async Task StartTrackPage(string pageName) =>
        await jsRuntime.InvokeVoidAsync("appInsights.startTrackPage", pageName).ConfigureAwait(false);

    public async Task StartTrackEvent(string eventName) =>
        await jsRuntime.InvokeVoidAsync("appInsights.startTrackEvent", eventName).ConfigureAwait(false);

    public async Task Flush() =>
        await jsRuntime.InvokeVoidAsync("appInsights.flush").ConfigureAwait(false);
}
