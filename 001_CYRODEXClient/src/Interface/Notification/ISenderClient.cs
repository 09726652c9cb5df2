/*
 * Declares sending an email notification, which returns the raw HTTP response, and updating a push
 * token with no result.
 */
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Email;
using System.Net.Http;

namespace CYRODEX.Client.Interface.Notification;

public interface ISenderClient
{
    Task<HttpResponseMessage> NotifyToUserAsync(DtoForEmailNotification notifications);
    Task UpdateFirebaseTokenAsync(DtoForUpdateToken updateToken);
}
