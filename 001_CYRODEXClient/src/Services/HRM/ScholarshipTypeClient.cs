/*
 * Submits scholarship types and reads one or all of them from the general API. Reads go through
 * the GetFromJsonOrAsync helper with a fallback value. They also map 404 and 204 to an empty
 * result and turn other HTTP errors into a plain Exception.
 */
using System.Text.Json;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Helpers;
namespace CYRODEX.Client.Services.HRM;

public class ScholarshipTypeClient(HttpClient httpClient) : IScholarshipTypeClient
{
    private readonly HttpClient httpClient = httpClient;

    public async Task<Response> SubmitScholarshipAsync(DtoForScholarshipType scholarship)
    {
        // The reply body becomes a Response whatever the status code.
        var response = await httpClient.PostAsJsonAsync<DtoForScholarshipType>(@"/general/api/1/ScholarshipType/submitscholarship", scholarship).ConfigureAwait(false);
        var jsons = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(jsons, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    public async Task<List<DtoForScholarshipType>> GetScholarshipsAsync()
    {
        try
        {
            // The empty list is the fallback argument to GetFromJsonOrAsync. The catch below gives
            // the same empty list for 404 or 204.
            return await httpClient.GetFromJsonOrAsync<List<DtoForScholarshipType>>(@"/general/api/1/ScholarshipType/getscholarshiptypes", new List<DtoForScholarshipType>()).ConfigureAwait(false);
        }
        catch (HttpRequestException e) when (e.StatusCode == System.Net.HttpStatusCode.NotFound || e.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return new List<DtoForScholarshipType>();
        }
        catch (HttpRequestException e)
        {
            // Only the message is kept: the new Exception has no InnerException, so the status
            // code and stack are lost to callers.
            throw new Exception(e.Message);
        }
    }

    public async Task<DtoForScholarshipType> GetScholarshipAsync(Int16 id)
    {
        try
        {
            // The fallback here is null, and the 404/204 path also returns null, so callers must
            // null-check the result.
            return await httpClient.GetFromJsonOrAsync<DtoForScholarshipType>(@$"/general/api/1/ScholarshipType/getscholarshiptype?id={id}", null).ConfigureAwait(false);
        }
        catch (HttpRequestException e) when (e.StatusCode == System.Net.HttpStatusCode.NotFound || e.StatusCode == System.Net.HttpStatusCode.NoContent)
        {
            return null;
        }
        catch (HttpRequestException e)
        {
            throw new Exception(e.Message);
        }
    }
}
