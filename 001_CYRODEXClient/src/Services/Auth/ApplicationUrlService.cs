/*
 * Fetches the list of application URLs from the authorization API and returns null instead of
 * throwing when the request or JSON parsing fails; it sets no token header itself.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;

namespace CYRODEX.Client.Services.Auth;

public class ApplicationUrlService : IApplicationUrlService
{
    private readonly HttpClient httpClient;
    public ApplicationUrlService(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }
    public async Task<List<DtoForApplicationUrl>?> GetApplicationUrlsAsync()
    {
        try
        {
            return await httpClient.GetFromJsonAsync<List<DtoForApplicationUrl>>("authorization/api/1/ApplicationUrl/getapplicationurls").ConfigureAwait(false);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
