/*
 * Declares asynchronous reads and updates of notifications, which include per-user lists, read and
 * unread counts, and pending notifications for a Guid reference.
 */
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.Notification;

public interface INotificationsClient
{
    Task<List<DtoForNotifications>> NotificationsAsync();
    Task<DtoForNotifications> NotificationAsync(int notificationId);
    /// <summary>
    /// Takes only the notification id and returns no result.
    /// </summary>
    Task UpdateNotificationAsync(int notificationId);
    /// <summary>
    /// Returns the raw HttpResponseMessage rather than a Response, so the caller checks the status
    /// itself.
    /// </summary>
    Task<HttpResponseMessage> SubmitNotificationAsync(DtoForNotifications notifications);
    Task<List<DtoForNotifications>> GetUserNotificationsAsync(int parentId, int staffId);
    /// <summary>
    /// Like the read count below, this takes both a parentId and a staffId and returns an int.
    /// </summary>
    Task<int> UserUnreadNotifcationCountAsync(int parentId, int staffId);
    Task<int> UserReadNotifcationCountAsync(int parentId, int staffId);
    Task<List<DtoForNotifications>> GetPendingNotificationsAsync( Guid notificationRefId );
}
