/*
 * Loads the dashboard overview list from /allevikhrm/api/1/Overview/overview. The HttpClient goes
 * through HttpClientHelper.SetTokenInHeader at construction, and here the storage service has no
 * default and must be supplied.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Scoms;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.HRM;

public class OverviewClient: IOverviewClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public OverviewClient(HttpClient httpClient, ILocalStorageService localStorageService)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }
    public async Task<List<ScomsDashboardGeneralResponse>> GetOverviewReportAsync()
    {
        try
        {
            return await httpClient.GetFromJsonAsync<List<ScomsDashboardGeneralResponse>>("/allevikhrm/api/1/Overview/overview").ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // A 401 yields an empty list rather than null, so callers can iterate the result
            // without a null check. Every other failure is rethrown.
            if (ex.StatusCode == HttpStatusCode.Unauthorized)
            {
                return new List<ScomsDashboardGeneralResponse>();
            }
            throw;
        }
    }
}
