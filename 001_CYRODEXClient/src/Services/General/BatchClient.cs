/*
 * Posts a batch as JSON and reads single or all batches from the general API. Submit parses the
 * reply into a Response without checking the status code.
 */
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Interface.General;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class BatchClient(HttpClient httpClient) : IBatchClient
{
    private readonly HttpClient httpClient= httpClient;
    public async Task<Response> SubmitBatchAsync(DtoForBatch batch)
    {
        // The path has no leading slash, unlike the GETs below. If the HttpClient's base address
        // has a path, this URL is resolved under that path rather than from the host root.
        var response = await httpClient.PostAsJsonAsync<DtoForBatch>(@"general/api/1/batch/submit",batch).ConfigureAwait(false);
        var jsons = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(jsons, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
    

    public async Task<DtoForBatch> GetBatchAsync(int id)
    {
        return await httpClient.GetFromJsonAsync<DtoForBatch>(@$"/general/api/1/batch/batch?id={id}").ConfigureAwait(false);
    }

    public async Task<IEnumerable<DtoForBatch>> GetBatchesAsync()
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForBatch>>(@$"/general/api/1/batch/batches").ConfigureAwait(false);
    }


}
