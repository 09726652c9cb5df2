/*
 * Reads and updates in-app notifications on the general service. It fetches single notifications
 * and full lists, per-user lists and read or unread counts keyed by parent and staff ids, and
 * notifications pending under a reference Guid. Submitting returns the raw HttpResponseMessage, so
 * status checks and disposal fall to the caller. All calls share the one HttpClient configured in
 * the constructor.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Services.Notification;
public class NotificationsClient : INotificationsClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public NotificationsClient(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<DtoForNotifications> NotificationAsync(int notificationId)
    {
        return await httpClient.GetFromJsonAsync<DtoForNotifications>($"general/api/1/notifications/notification?notificationId={notificationId}")
        .ConfigureAwait(false);
    }

    public async Task<List<DtoForNotifications>> NotificationsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForNotifications>>("general/api/1/notifications/notifications").ConfigureAwait(false);
    }

    public async Task<HttpResponseMessage> SubmitNotificationAsync(DtoForNotifications notifications)
    {
        // The response is returned unread and undisposed. The caller owns it and decides how to
        // treat a non-success status.
        return await httpClient.PostAsJsonAsync("general/api/1/notifications/submitnotification", notifications).ConfigureAwait(false);
    }

    public async Task UpdateNotificationAsync(int notificationId)
    {
        // The id is sent twice, once in the query string and once as the JSON body (a bare
        // number). The response is discarded.
        await httpClient.PutAsJsonAsync($"general/api/1/notifications/updatenotification?notificationId={notificationId}", notificationId).ConfigureAwait(false);
    }
    public async Task<List<DtoForNotifications>> GetUserNotificationsAsync(int parentId, int staffId)
    {
        // Both ids are always sent; for example, parentId 7 and staffId 0 give
        // usernotifications?parentId=7&staffId=0.
        return await httpClient.GetFromJsonAsync<List<DtoForNotifications>>($"general/api/1/notifications/usernotifications?parentId={parentId}&staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<int> UserUnreadNotifcationCountAsync(int parentId, int staffId)
    {
        // The body must be a bare JSON number. GetFromJsonAsync<int> throws JsonException for
        // anything else and HttpRequestException for an error status.
        return await httpClient.GetFromJsonAsync<int>($"general/api/1/notifications/userunreadnotification?parentId={parentId}&staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<int> UserReadNotifcationCountAsync(int parentId, int staffId)
    {
        return await httpClient.GetFromJsonAsync<int>($"general/api/1/notifications/userreadnotification?parentId={parentId}&staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForNotifications>> GetPendingNotificationsAsync(Guid notificationRefId)
    {
        // The Guid is interpolated in its default format of 32 hex digits with hyphens.
        return await httpClient.GetFromJsonAsync<List<DtoForNotifications>>($"general/api/1/notifications/pendingnotifications?notificationRefId={notificationRefId}").ConfigureAwait(false);
    }

}
