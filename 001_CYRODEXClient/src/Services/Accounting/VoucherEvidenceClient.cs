/*
 * Holds an HttpClient and copies the stored bearer token onto it on construction, but has no calls
 * of its own, matching the empty IVoucherEvidenceClient contract.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;

namespace CYRODEX.Client.Services.Accounting;

public class VoucherEvidenceClient : IVoucherEvidenceClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public VoucherEvidenceClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }
}
