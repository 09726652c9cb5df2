/*
 * Calls the HRM designation endpoints. A post submits one designation and decodes its Response
 * inline. Reads return all designations or one designation by its short id.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class DesignationClient : IDesignationClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// Prepares the shared HttpClient's header once, before any method runs; localStorageService
    /// may be null.
    /// </summary>
    public DesignationClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// Decodes the reply without checking the status, using case-insensitive names; invalid JSON
    /// throws JsonException.
    /// </summary>
    public async Task<Response> SubmitDesignationAsync(DtoForStaffDesignation designation)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Designations/submitdesignation", designation).ConfigureAwait(false);
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }

    public async Task<List<DtoForStaffDesignation>> DesignationsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffDesignation>>("allevikhrm/api/1/Designations/designations").ConfigureAwait(false);
    }

    /// <summary>
    /// Sends Id as a number in the query. A 404 throws HttpRequestException here rather than
    /// yielding null.
    /// </summary>
    public async Task<DtoForStaffDesignation> DesignationAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForStaffDesignation>($"allevikhrm/api/1/Designations/designation?Id={Id}").ConfigureAwait(false);
    }
}
