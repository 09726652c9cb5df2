/*
 * Reads manager data from allevikhrm/api/1/Manager with plain GETs: the head manager, every
 * employee with a manager, and one employee's manager record, hierarchy or manager profile by id.
 * The constructor first runs the HttpClient through HttpClientHelper.SetTokenInHeader, with a
 * storage service that defaults to null. No method catches errors, so any non-success status
 * reaches the caller as HttpRequestException.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.HRM.Staff;
using CYRODEX.Shared.Scoms;
using System.Net.Http;
using System.Net.Http.Json;

namespace CYRODEX.Client.Services.HRM;

public class ManagerClient : IManagerClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public ManagerClient(HttpClient httpClient, ILocalStorageService localStorageService=null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<DtoForManagerInfo> GetHeadOfEmployeeAsync()
    {
        return await httpClient.GetFromJsonAsync<DtoForManagerInfo>("allevikhrm/api/1/Manager/headofmanager")
            .ConfigureAwait(false);
    }

    public async Task<IEnumerable<DtoForEmployeeWithManager>> GetEmployeesWithManagerAsync()
    {
        return await httpClient
            .GetFromJsonAsync<IEnumerable<DtoForEmployeeWithManager>>("allevikhrm/api/1/Manager/employeeswithmanager")
            .ConfigureAwait(false);
    }

    public async Task<DtoForEmployeeWithManager> GetEmployeeWithManagerAsync(int employeeId)
    {
        return await httpClient
            .GetFromJsonAsync<DtoForEmployeeWithManager>($"allevikhrm/api/1/Manager/employeewithmanager?employeeId={employeeId}")
            .ConfigureAwait(false);
    }

    /// <summary>
    /// The nullable return only comes from a body that is JSON null. A NotFound still throws,
    /// unlike the null-returning lookups in EmployeeInfoClient.
    /// </summary>
    public async Task<DtoForEmployeeWithManager?> GetEmployeeHierarchyAsync(int employeeId)
    {
        return await httpClient
            .GetFromJsonAsync<DtoForEmployeeWithManager>($"allevikhrm/api/1/Manager/employeehierarchy?employeeId={employeeId}")
            .ConfigureAwait(false);
    }

    public async Task<DtoForEmployeeWithManager?> GetManagerProfileAsync(int employeeId)
    {
        return await httpClient
            .GetFromJsonAsync<DtoForEmployeeWithManager>($"allevikhrm/api/1/Manager/managerprofile?employeeId={employeeId}")
            .ConfigureAwait(false);
    }
}
