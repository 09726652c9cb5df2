/*
 * Calls the HRM API for salary setup per financial year and for fund allowances: lists, account
 * lists, per-staff and per-account entries, and their submissions. The constructor passes the
 * HttpClient and the optional local storage to HttpClientHelper.SetTokenInHeader before any
 * request. Every read turns a 404 into an empty list and wraps other HTTP failures in a plain
 * Exception that keeps the original as InnerException. Every submit posts JSON and parses the
 * reply body into a Response whatever the status code.
 */
using System.Text.Json;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Shared.HRM;
using Blazored.LocalStorage;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Client.Helpers;
namespace CYRODEX.Client.Services.HRM;
public class SalarySetUpClient : ISalarySetUpClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService? localStorageService;
    /// <summary>
    /// localStorageService may be null; it is only handed on to the helper.
    /// </summary>
    public SalarySetUpClient(HttpClient httpClient,ILocalStorageService? localStorageService=null)
    {
        this.httpClient=httpClient;
        this.localStorageService=localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient,localStorageService);
    }
    #region SalarySetup
    #nullable disable
    /// <summary>
    /// yearId is sent under the query name fyearId; the parameter name and the key differ on
    /// purpose to match the route.
    /// </summary>
    public async Task<List<SalarySetUpDataDto>> GetSalarySetUpListAsync(short yearId)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<SalarySetUpDataDto>>(@$"/allevikhrm/api/1/SalarySetUp/salarysetup?fyearId={yearId}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            // A 404 counts as "no setup yet," so callers get an empty list to show instead of an
            // error.
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<SalarySetUpDataDto>();
            }
            // Only HttpRequestException is caught. A malformed body (JsonException) or a
            // cancellation escapes unwrapped.
            throw new Exception("An error occurred while fetching salary setup data", ex);
        }
    }
    /// <summary>
    /// The whole list goes in one request, so the server receives all rows together. A non-JSON
    /// reply body makes Deserialize throw.
    /// </summary>
    public async Task<Response> SubmitSalarySetUpAsync(List<SalarySetUpDataDto> salary)
    {
        var response = await httpClient.PostAsJsonAsync<List<SalarySetUpDataDto>>(@"/allevikhrm/api/1/SalarySetUp/salarysetupsubmit",salary).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
#endregion
#region FundAllow
    public async Task<List<FundAllowDto>> GetFundAllowListAsync()
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<FundAllowDto>>(@"/allevikhrm/api/1/FundAllowances/list").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<FundAllowDto>();
            }
            throw new Exception("An error occurred while fetching fund allowance data", ex);
        }
    }
    public async Task<Response> SubmitFundAllowAsync(FundAllowDto funds)
    {
        var response = await httpClient.PostAsJsonAsync<FundAllowDto>(@"/allevikhrm/api/1/FundAllowances/submit",funds).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
    /// <summary>
    /// Same pattern as the fund allowance list: a 404 gives an empty list and other HTTP errors are
    /// wrapped.
    /// </summary>
    public async Task<List<FundAllowAcListDto>> GetFundAllowAcListAsync()
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<FundAllowAcListDto>>(@"/allevikhrm/api/1/FundAllowances/aclist").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<FundAllowAcListDto>();
            }
            throw new Exception("An error occurred while fetching fund allowance account data", ex);
        }
    }
    /// <summary>
    /// staffId is a short and goes in the query string. A missing staff record surfaces as an empty
    /// list, not as an error.
    /// </summary>
    public async Task<List<DtoForStaffFA>> GetFundAllowanceByStaffAsync(short staffId)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<DtoForStaffFA>>(@$"/allevikhrm/api/1/FundAllowances/getfundallowancebystaff?staffId={staffId}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<DtoForStaffFA>();
            }
            throw new Exception("An error occurred while fetching fund allowance data", ex);
        }
    }
    /// <summary>
    /// accountId selects the staff rows for one allowance account. The route text is used exactly
    /// as written.
    /// </summary>
    public async Task<List<FundAllowFormDto>> GetStaffFundAllowByAcIdAsync(short accountId)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<FundAllowFormDto>>(@$"/allevikhrm/api/1/FundAllowances/stafffundallowbybyacid?accountId={accountId}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<FundAllowFormDto>();
            }
            throw new Exception("An error occurred while fetching fund allowance data", ex);
        }
    }

    /// <summary>
    /// Posts the full staff list for submission. As with the other submits, a failed status still
    /// yields a Response parsed from the body.
    /// </summary>
    public async Task<Response> SubmitStaffFundAllowAsync(List<FundAllowFormDto> funds)
    {
        var response = await httpClient.PostAsJsonAsync<List<FundAllowFormDto>>(@"/allevikhrm/api/1/FundAllowances/submitstafffundallow",funds).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
#endregion
}
