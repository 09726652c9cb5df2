/*
 * Calls the accounting API's bank endpoints: listing an office's banks, loading one by account id,
 * reading bank categories and submitting a bank record. The list returns an empty list on 204 or
 * 404. The single and category reads throw on any failed status. The submit parses the body
 * whatever the status.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Accounting;

public class BankClient : IBankClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public BankClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<BankInfoDto>> GetBankInfoesAsync(int officeId)
    {
        try
        {
            // Other failures, such as a 500, are not caught and propagate.
            return await httpClient.GetFromJsonOrAsync<List<BankInfoDto>>($"accounting/api/1/Banks/banks?officeId={officeId}", new List<BankInfoDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<BankInfoDto>();
        }
    }

    public async Task<BankInfoDto> GetBankByIdAsync(int accountId)
    {
        return await httpClient.GetFromJsonAsync<BankInfoDto>($"accounting/api/1/Banks/bank?accountId={accountId}").ConfigureAwait(false);
    }

    public async Task<List<AccountTreeDto>> GetBankCategoriesListAsync()
    {
        return await httpClient.GetFromJsonAsync<List<AccountTreeDto>>("accounting/api/1/Banks/bankcategories").ConfigureAwait(false);
    }

    public async Task<Response> SubmitBankAsync(BankInfoDto bankInfo)
    {
        // The status code is not checked, so an error body that fits Response is returned the same
        // way as a success.
        var response = await httpClient.PostAsJsonAsync("accounting/api/1/Banks/submitbank", bankInfo).ConfigureAwait(false);
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Case-insensitive matching lets camelCase JSON fill PascalCase properties; a body of null
        // gives null and an empty body throws JsonException.
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }
}
