/*
 * Fetches the academic overview for one office, year, exam type and class from the examination
 * API. On construction it copies the stored bearer token onto the shared HttpClient.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Examination;
using System.Net.Http.Json;

namespace CYRODEX.Client.Interface.Students;

public class OverviewClient : IOverviewClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService localStorageService;

    public OverviewClient(HttpClient httpClient, ILocalStorageService localStorageService = null)
    {
        this.httpClient = httpClient;
        this.localStorageService = localStorageService;
        HttpClientHelper.SetTokenInHeader(httpClient, localStorageService);
    }

    public async Task<AcademicOverView> GetOverviewAsync(short officeId, short yearId, short examTypeId, short classId)
    {
        // Unlike the accounting list clients, a 404 or any other failed status throws
        // HttpRequestException to the caller.
        return await httpClient.GetFromJsonAsync<AcademicOverView>(
            $"examination/api/1/Overview/overview?officeId={officeId}&yearId={yearId}&examTypeId={examTypeId}&classId={classId}").ConfigureAwait(false);
    }
}
