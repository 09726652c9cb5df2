/*
 * Sends two requests to the notification service: one updates the user's Firebase token, and the
 * other asks the server to notify a user from an email notification DTO. Both use the HttpClient
 * whose headers the constructor sets once.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Email;
using System.Text.Json;

namespace CYRODEX.Client.Services.Notification;
public class SenderClient : ISenderClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public SenderClient(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task UpdateFirebaseTokenAsync(DtoForUpdateToken updateToken)
    {
        // The PUT response is discarded, so the call completes the same way for success and error
        // statuses.
        await httpClient.PutAsJsonAsync("notification/api/1/notifications/updatetoken", updateToken).ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> NotifyToUserAsync(DtoForEmailNotification notifications)
    {
        // The raw response is returned for the caller to check and dispose.
        return await httpClient.PostAsJsonAsync("notification/api/1/Notifications/notifytouser", notifications).ConfigureAwait(false);
    }
}
