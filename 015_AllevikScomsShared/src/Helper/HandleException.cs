/*
 * Maps an HttpRequestException's status code to a fixed user message and shows it through
 * whichever toast service the caller holds, then starts a sign-out for a 401 only.
 */
using System.Net;
using CYRODEX.Client.Interface.Auth;

namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// Turns a failed API call into the error toast the user sees. A 401 means the session is over, so
/// with an auth service given the user is also signed out.
/// </summary>
public static class HandleException
{
    public static void HttpRequestException(this HttpRequestException exception, CYRODEX.UI.Components.Interface.IToastService toastService, IAuthService? authService = null)
    {
        toastService.ShowError(GetMessage(exception));
        SignOutWhenUnauthorized(exception, authService);
    }

    /// <summary>
    /// Same steps as the overload above, for callers holding the shared Interface.IToastService
    /// instead of the UI one.
    /// </summary>
    public static void HttpRequestException(this HttpRequestException exception, Interface.IToastService toastService, IAuthService? authService = null)
    {
        toastService.ShowError(GetMessage(exception));
        SignOutWhenUnauthorized(exception, authService);
    }

    private static void SignOutWhenUnauthorized(HttpRequestException exception, IAuthService? authService)
    {
        // Without an auth service, a 401 only shows the session message and the user stays signed
        // in.
        if (exception.StatusCode == HttpStatusCode.Unauthorized && authService is not null)
        {
            // The logout task is discarded, not awaited, so this method returns before the
            // sign-out finishes.
            _ = authService.LogoutAsync();
        }
    }

    /// <summary>
    /// A null status code means no HTTP response came back, and &gt;= 500 covers every server error
    /// code; any other code, such as 409, shows the exception's own message.
    /// </summary>
    private static string GetMessage(HttpRequestException exception) => exception.StatusCode switch
    {
        null => "Unable to reach the server. Please check your internet connection.",
        HttpStatusCode.BadRequest => "The request was not valid.",
        HttpStatusCode.Unauthorized => "Your session has expired. Please sign in again.",
        HttpStatusCode.Forbidden => "You do not have permission to do this.",
        HttpStatusCode.NotFound => "The requested record was not found.",
        >= HttpStatusCode.InternalServerError => "Something went wrong on the server. Please try again later.",
        _ => exception.Message
    };
}
