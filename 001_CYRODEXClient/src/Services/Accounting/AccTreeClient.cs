/*
 * Reads the account tree from the accounting API. Lists by type id fall back to an empty list on
 * 204 or 404, while a manage-head lookup returns the parsed entry or throws.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.Accounting;

public class AccTreeClient : IAccTreeClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// With no storage service the header setup is skipped, leaving the HttpClient's existing
    /// headers as they are.
    /// </summary>
    public AccTreeClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<AccountTreeDto>> GetAccTreeListAsync(int typeId)
    {
        try
        {
            return await httpClient.GetFromJsonOrAsync<List<AccountTreeDto>>($"accounting/api/1/AccTree/acctrees?typeId={typeId}", new List<AccountTreeDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<AccountTreeDto>();
        }
    }

    public async Task<AccountTreeDto> GetManageHeadAsync(string manageHead)
    {
        // Any failed status throws HttpRequestException here, with no empty fallback.
        return await httpClient.GetFromJsonAsync<AccountTreeDto>($"accounting/api/1/AccTree/managehead?manageHead={manageHead}").ConfigureAwait(false);
    }
}
