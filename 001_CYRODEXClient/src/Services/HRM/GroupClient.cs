/*
 * Fetches the staff group list from allevikhrm/api/1/Groups/groups. The constructor first passes
 * the HttpClient and the storage service, which defaults to null, to
 * HttpClientHelper.SetTokenInHeader. A failed status surfaces as HttpRequestException from
 * GetFromJsonAsync.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Scoms;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class GroupClient : IGroupClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public GroupClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<DtoForScomsStaffGroup>> GroupsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForScomsStaffGroup>>("allevikhrm/api/1/Groups/groups").ConfigureAwait(false);
    }
}
