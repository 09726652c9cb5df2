/*
 * Fetches the bank info list with one GET on the general API; HTTP and JSON errors propagate to
 * the caller.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
namespace CYRODEX.Client.Services.General;

public class BankClient(HttpClient httpClient) :IBankClient
{
    private readonly HttpClient httpClient=httpClient;
    public async Task<List<DtoForBankInfoes>> GetBankInfoesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForBankInfoes>>(@$"/general/api/1/BankInfoes/bankinfoes").ConfigureAwait(false);
    }
}
