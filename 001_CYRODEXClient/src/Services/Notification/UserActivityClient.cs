/*
 * Fetches audit-trail data from the communication service. One call returns a dashboard list for a
 * tenant, application and date range; the other returns the detail record for one entry. The
 * dashboard call maps 404 and 204 to an empty list and wraps other request failures. The detail
 * call lets GetFromJsonAsync errors reach the caller unchanged.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Shared.Dtos.UserActivity;
using System.Net;

namespace CYRODEX.Client.Services.Notification;
public class UserActivityClient : IUserActivityClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public UserActivityClient(HttpClient httpClient, ILocalStorageService localStorageService = null!)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<DtoForUserActivityDash>> AuditTrialDashAsync(Guid tenantId, Guid applicationId, DateTime fromDate, DateTime toDate)
    {
        try
        {
            // The DateTime values are interpolated in the current culture's default format, so the
            // server must parse that text. The Guids use their default hyphenated form.
            return await httpClient.GetFromJsonOrAsync<List<DtoForUserActivityDash>>($"communication/api/1/AuditTrial/useractivity?tenantId={tenantId}&applicationId={applicationId}&fromDate={fromDate}&toDate={toDate}", new List<DtoForUserActivityDash>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound || ex.StatusCode == HttpStatusCode.NoContent)
        {
            return new List<DtoForUserActivityDash>();
        }
        catch (HttpRequestException ex)
        {
            // This keeps the original message text but exposes no status code, so callers see a
            // plain Exception.
            throw new Exception(ex.Message);
        }
    }

    public async Task<DtoForUserActivityDetails?> GetActivityDetailsAsync(string id)
    {
        // The id is appended by plain concatenation. A null JSON body gives a null result, as the
        // nullable return type allows.
        return await httpClient.GetFromJsonAsync<DtoForUserActivityDetails>("communication/api/1/AuditTrial/getaudittrialsbyuser?id=" + id).ConfigureAwait(false)!;
    }
}
