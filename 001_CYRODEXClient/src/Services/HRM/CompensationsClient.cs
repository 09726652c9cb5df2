/*
 * Calls the HRM compensation endpoints. Salary detail and year-to-date reads are keyed by staffId
 * and smId, salary main by staff, the salary list by office, and the payroll wrapper by smId
 * alone. Writes generate, post, lock or bulk-update salaries and decode the reply through
 * ReadResponseAsync. Reads use GetFromJsonAsync with no catch, so a non-success status throws
 * HttpRequestException instead of giving an empty result. Every call shares the HttpClient whose
 * header is set in the constructor.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class CompensationsClient : ICompensationsClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// The header is set on the shared HttpClient before any call; localStorageService may be null
    /// and is handed to the helper unchanged.
    /// </summary>
    public CompensationsClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// staffId and smId both go into the query as numbers. A 404 here throws rather than returning
    /// an empty list, unlike the catch-wrapped reads of the tenant and document clients.
    /// </summary>
    public async Task<List<DtoForSalaryDetail>> GetSalaryDetailAsync(int staffId, int smId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForSalaryDetail>>($"allevikhrm/api/1/Compensations/salarydetail?staffId={staffId}&smId={smId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Returns an IEnumerable built from the JSON array; a JSON null body yields null.
    /// </summary>
    public async Task<IEnumerable<DtoForSalaryYtd>> GetStaffYtdSalaryAsync(int staffId, int smId)
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForSalaryYtd>>($"allevikhrm/api/1/Compensations/staffytdsalary?staffId={staffId}&smId={smId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForSalaryMain>> GetSalaryMainAsync(int staffId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForSalaryMain>>($"allevikhrm/api/1/Compensations/salarymain?staffId={staffId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForSalaryMain>> GetSalaryListAsync(int officeId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForSalaryMain>>($"allevikhrm/api/1/Compensations/salarylist?officeId={officeId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches one DtoForSalaryWrapper for the given smId; a missing record surfaces as an
    /// exception or a null, never as an empty wrapper.
    /// </summary>
    public async Task<DtoForSalaryWrapper> GetStaffPayrollAsync(int smId)
    {
        return await httpClient.GetFromJsonAsync<DtoForSalaryWrapper>($"allevikhrm/api/1/Compensations/staffpayroll?smId={smId}").ConfigureAwait(false);
    }

    /// <summary>
    /// Generation, posting and locking are separate posts; the client imposes no order between
    /// them, so any sequencing is left to the caller and server.
    /// </summary>
    public async Task<Response> GenerateSalaryAsync(GenerateSalaryDto salary)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Compensations/generatesalary", salary).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<Response> PostSalaryDetailsAsync(DtoForSalaryPost salary)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Compensations/postsalarydetails", salary).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<List<DtoForStaffBaseSalary>> GetBaseSalariesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffBaseSalary>>("allevikhrm/api/1/Compensations/basesalaries").ConfigureAwait(false);
    }

    /// <summary>
    /// Uses PUT with the whole list as one JSON array, so all entries travel in a single request;
    /// an empty list is still sent as [].
    /// </summary>
    public async Task<Response> UpdateBaseSalariesAsync(List<DtoForStaffBaseSalary> baseSalaries)
    {
        var response = await httpClient.PutAsJsonAsync("allevikhrm/api/1/Compensations/updatebasesalaries", baseSalaries).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    public async Task<Response> LockSalaryAsync(DtoForLockSalary lockSalary)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Compensations/locksalary", lockSalary).ConfigureAwait(false);
        return await ReadResponseAsync(response).ConfigureAwait(false);
    }

    /// <summary>
    /// Decodes the body whatever the status, with case-insensitive property matching; a non-JSON
    /// body throws JsonException.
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
