/*
 * Wraps the accounting API's customer and provider endpoints. Reads go through GetFromJsonOrAsync,
 * so a 204 answers an empty list or null, and the catch filters turn a 404 into the same answer;
 * other failures propagate. Saves post JSON and hand the raw response to ReadResponseAsync, which
 * parses a Response without looking at the status code.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Providers;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Accounting;

public class CustomersClient : ICustomersClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public CustomersClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<CustomersDto>> GetCusSupListAsync()
    {
        try
        {
            // The caller gets an empty list, never null, for 204 and 404.
            return await httpClient.GetFromJsonOrAsync<List<CustomersDto>>("accounting/api/1/Customers/customers", new List<CustomersDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<CustomersDto>();
        }
    }

    public async Task<CustomersDto> GetCusSupByIdAsync(int accountId)
    {
        return await httpClient.GetFromJsonAsync<CustomersDto>($"accounting/api/1/Customers/customer?accountId={accountId}").ConfigureAwait(false);
    }

    /// <summary>
    /// A failed save is not thrown here; the outcome is whatever the server wrote into the Response
    /// body.
    /// </summary>
    public async Task<Response> SubmitCusSupAsync(CustomersDto customer)
    {
        var response = await httpClient.PostAsJsonAsync("accounting/api/1/Customers/submitcustomer", customer).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<DtoForProviders> GetProviderByPanNoAsync(string panNo)
    {
        try
        {
            // A missing provider, by 204 or 404, comes back as null, so callers must null-check
            // the result.
            return await httpClient.GetFromJsonOrAsync<DtoForProviders>($"accounting/api/1/Customers/providerbypanno?panNo={panNo}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    public async Task<DtoForProviders> GetProviderByPhoneNoAsync(string phoneNo)
    {
        try
        {
            // The phone number is escaped so characters such as '+' reach the server intact; null
            // is sent as an empty value.
            return await httpClient.GetFromJsonOrAsync<DtoForProviders>($"accounting/api/1/Customers/providerbyphoneno?phoneNo={Uri.EscapeDataString(phoneNo ?? string.Empty)}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    public async Task<Response> SubmitFeedbackAsync(DtoForProviderFeedback providerFeedback)
    {
        var response = await httpClient.PostAsJsonAsync("accounting/api/1/Customers/submitfeedback", providerFeedback).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Shared by both saves: reads the body as text and binds it with case-insensitive names. A
    /// body of null returns null, and an empty body throws JsonException.
    /// </summary>
    private static async Task<Response> ReadResponseAsync(HttpResponseMessage response)
    {
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
