/*
 * Calls the HRM department endpoints. One post submits a department and decodes the Response body
 * inline. Two reads fetch every department or one department by its short id.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.HRM;

public class DepartmentClient : IDepartmentClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    /// <summary>
    /// Sets the token header on the shared HttpClient before any request; localStorageService may
    /// be null.
    /// </summary>
    public DepartmentClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    /// <summary>
    /// The body is read regardless of status code and matched to Response case-insensitively, so a
    /// server error with JSON in that shape still returns normally.
    /// </summary>
    public async Task<Response> SubmitDepartmentAsync(DtoForStaffDepartment staffDepartment)
    {
        var response = await httpClient.PostAsJsonAsync("allevikhrm/api/1/Departments/submitdepartment", staffDepartment).ConfigureAwait(false);
        var responseContext = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        return JsonSerializer.Deserialize<Response>(responseContext, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });
    }

    public async Task<List<DtoForStaffDepartment>> DepartmentsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForStaffDepartment>>("allevikhrm/api/1/Departments/departments").ConfigureAwait(false);
    }

    /// <summary>
    /// Id goes into the query as a decimal number. A non-success status throws HttpRequestException
    /// instead of returning null.
    /// </summary>
    public async Task<DtoForStaffDepartment> DepartmentAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForStaffDepartment>($"allevikhrm/api/1/Departments/department?Id={Id}").ConfigureAwait(false);
    }
}
