/*
 * Checks how HandleException maps request failures to toasts. Both services are recording proxies,
 * so the test asserts the exact calls made. 404 and a request with no status each give an error
 * message, while only 401 also signs the user out.
 */
using System.Net;
using System.Reflection;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Tests;

public class HandleExceptionTests
{
    /// <summary>
    /// Logs each call's method name and its first argument when that is a string. Task-returning
    /// calls get a completed task and all others get null.
    /// </summary>
    public class Recorder : DispatchProxy
    {
        public List<string> Calls { get; } = [];

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            Calls.Add(method!.Name + (args?.FirstOrDefault() is string text ? ": " + text : ""));
            return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }

    [Fact]
    public void ShowsTheStatusMessageAndSignsOutOnlyWhenTheSessionIsOver()
    {
        var toast = DispatchProxy.Create<IToastService, Recorder>();
        var auth = DispatchProxy.Create<IAuthService, Recorder>();

        new HttpRequestException("x", null, HttpStatusCode.NotFound).HttpRequestException(toast, auth);
        new HttpRequestException("offline").HttpRequestException(toast, auth);
        // The same handler is used both as an extension method and as a static call.
        HandleException.HttpRequestException(new HttpRequestException("x", null, HttpStatusCode.Unauthorized), toast, auth);

        Assert.Equal(new[]
        {
            "ShowError: The requested record was not found.",
            "ShowError: Unable to reach the server. Please check your internet connection.",
            "ShowError: Your session has expired. Please sign in again."
        }, ((Recorder)(object)toast).Calls);
        // The cast goes through object because the proxy is typed as the interface but is a
        // Recorder at runtime.
        Assert.Equal(new[] { "LogoutAsync" }, ((Recorder)(object)auth).Calls);
    }
}
