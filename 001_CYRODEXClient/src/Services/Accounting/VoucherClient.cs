/*
 * Reads and saves vouchers through the accounting API. Lists and the single-voucher read use
 * GetFromJsonOrAsync and answer 204 or 404 with an empty list or null. The two saves post JSON and
 * parse whatever body comes back as a Response through ReadResponseAsync. Ledger lookups are
 * scoped by office, and sub-ledgers also by their main ledger.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Response;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.Accounting;

public class VoucherClient : IVoucherClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public VoucherClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<List<VoucherListDto>> GetVouchersListAsync(string fromDate, string toDate, short officeId)
    {
        try
        {
            // The date strings go into the query as given; a 204 or 404 yields an empty list, and
            // other statuses propagate as HttpRequestException.
            return await httpClient.GetFromJsonOrAsync<List<VoucherListDto>>($"accounting/api/1/Vouchers/vouchers?fromDate={fromDate}&toDate={toDate}&officeId={officeId}", new List<VoucherListDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<VoucherListDto>();
        }
    }

    public async Task<VoucherSaveDto> GetVoucherByIdAsync(int masterId, int officeId)
    {
        try
        {
            // Returns null, not an empty VoucherSaveDto, when the voucher is missing, so the
            // caller must null-check before editing.
            return await httpClient.GetFromJsonOrAsync<VoucherSaveDto>($"accounting/api/1/Vouchers/voucher?masterId={masterId}&officeId={officeId}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
    }

    public async Task<Response> SubmitVoucherSaveAsync(VoucherSaveDto voucher)
    {
        // Posts the whole VoucherSaveDto without checking the status code, so the outcome is
        // whatever the server put in the Response body.
        var response = await httpClient.PostAsJsonAsync("accounting/api/1/Vouchers/submitvoucher", voucher).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<List<SubLedgerDto>> GetSubLedgerListAsync(int mainLedgerId, int officeId)
    {
        try
        {
            // Both ids go into the query; a 204 or 404 yields an empty list.
            return await httpClient.GetFromJsonOrAsync<List<SubLedgerDto>>($"accounting/api/1/Vouchers/subledgers?mainLedgerId={mainLedgerId}&officeId={officeId}", new List<SubLedgerDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<SubLedgerDto>();
        }
    }

    public async Task<List<MainLedgerDto>> GetMainLedgerListAsync(short officeId)
    {
        try
        {
            // officeId is a short here but an int for sub-ledgers; both print the same digits in
            // the query.
            return await httpClient.GetFromJsonOrAsync<List<MainLedgerDto>>($"accounting/api/1/Vouchers/mainledgers?officeId={officeId}", new List<MainLedgerDto>()).ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.NotFound ||
                                             ex.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<MainLedgerDto>();
        }
    }

    public async Task<Response> SubmitUserTransactionSaveAsync(UserTransactionsDto userTransactions)
    {
        var response = await httpClient.PostAsJsonAsync("accounting/api/1/Vouchers/submitusertransactions", userTransactions).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Parses case-insensitively; a body of null gives null, and an empty body throws
    /// JsonException.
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
