/*
 * Calls the HRM staff configuration endpoints for overtime and monthly extra classes (filtered by
 * level, office and year-month) and income tax limits (by year). The constructor passes the
 * HttpClient and optional local storage to HttpClientHelper.SetTokenInHeader before any request.
 * Each read maps a 404 to an empty list and wraps other HTTP errors with the original as
 * InnerException. Each submit posts a whole list as JSON and parses the reply into a Response
 * without checking the status.
 */
using CYRODEX.Client.Interface.HRM;
using System.Text.Json;
using CYRODEX.Shared.HRM;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
namespace CYRODEX.Client.Services.HRM;
public class StaffConfigurationClient : IStaffConfigurationClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService? localStorageService;
    private IStaffConfigurationClient? staffConfigurationClientImplementation=null;
    /// <summary>
    /// Local storage is optional and is only forwarded to the helper.
    /// </summary>
    public StaffConfigurationClient(HttpClient httpClient,ILocalStorageService? localStorageService=null)
    {
        this.httpClient=httpClient;
        this.localStorageService=localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient,localStorageService);
    }
#nullable disable
    #region over time
    /// <summary>
    /// yearMonth is inserted into the query unescaped, so it must already be in the server's
    /// expected form. levelId and officeId are numeric and need no escaping.
    /// </summary>
    public async Task<List<StaffOverTimeDto>> GetOverTimeListAsync(short levelId,short officeId, string yearMonth)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<StaffOverTimeDto>>(@$"/allevikhrm/api/1/StaffConfiguration/getovertime?levelId={levelId}&officeId={officeId}&yearMonth={yearMonth}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            // A 404 means no rows for that level, office and month, so an empty list is returned
            // for display.
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<StaffOverTimeDto>();
            }
            // JSON or cancellation errors are not caught here and reach the caller unwrapped.
            throw new Exception("An error occurred while fetching overtime data", ex);
        }
    }
    /// <summary>
    /// All overtime rows go in one POST. A failed status still produces a Response from the body,
    /// and a non-JSON body throws JsonException.
    /// </summary>
    public async Task<Response> SubmitOverTimeListAsync(List<StaffOverTimeDto> overTime)
    {
        var response = await httpClient.PostAsJsonAsync<List<StaffOverTimeDto>>(@"/allevikhrm/api/1/StaffConfiguration/submitovertime",overTime).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
    #endregion
    #region Monthly Extra Class
    /// <summary>
    /// Same filters and error handling as the overtime read, against the monthly extra class route.
    /// </summary>
    public async Task<List<MonthlyExtraClassDto>> GetMonthlyExtraClassListAsync(short levelId,short officeId, string yearMonth)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<MonthlyExtraClassDto>>(@$"/allevikhrm/api/1/StaffConfiguration/getmonthlyextraclass?levelId={levelId}&officeId={officeId}&yearMonth={yearMonth}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<MonthlyExtraClassDto>();
            }
            throw new Exception("An error occurred while fetching monthly extra data", ex);
        }
    }
    public async Task<Response> SubmitMonthlyExtraClassListAsync(List<MonthlyExtraClassDto> monthlyExtra)
    {
        var response = await httpClient.PostAsJsonAsync<List<MonthlyExtraClassDto>>(@"/allevikhrm/api/1/StaffConfiguration/submitmonthlyextraclass",monthlyExtra).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
    #endregion
    #region IncomeTax
    /// <summary>
    /// yearId is the only filter. A 404 gives an empty list, other HTTP errors are wrapped.
    /// </summary>
    public async Task<List<IncomeTaxLimitDto>> GetIncomeTaxLimitListAsync(short yearId)
    {
        try
        {
            return
            await httpClient.GetFromJsonAsync<List<IncomeTaxLimitDto>>(@$"/allevikhrm/api/1/StaffConfiguration/getincometaxlimit?yearId={yearId}").ConfigureAwait(false);
        }
        catch(HttpRequestException ex)
        {
            if(ex.StatusCode==System.Net.HttpStatusCode.NotFound)
            {
                return new List<IncomeTaxLimitDto>();
            }
            throw new Exception("An error occurred while fetching tax setup data", ex);
        }
    }
    /// <summary>
    /// Sends the full tax limit list for the year in one request, and the reply is parsed
    /// case-insensitively into a Response.
    /// </summary>
    public async Task<Response> SubmitIncomeTaxLimitListAsync(List<IncomeTaxLimitDto> taxLimit)
    {
        var response = await httpClient.PostAsJsonAsync<List<IncomeTaxLimitDto>>(@"/allevikhrm/api/1/StaffConfiguration/submitincometaxlimit",taxLimit).ConfigureAwait(false);
        var json=await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(json, new JsonSerializerOptions(){PropertyNameCaseInsensitive=true});
    }
    #endregion
}
