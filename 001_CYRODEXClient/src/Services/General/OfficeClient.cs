/*
 * Fetches office details, either a list or one office, and submits an office's details through the
 * injected HttpClient. The submit returns the Response read from the body, whatever the HTTP
 * status.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class OfficeClient : IOfficeClient
{
    private readonly HttpClient httpClient;

    public OfficeClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<List<DtoForOfficeDetail>> GetOfficesAsync(string requestedTenantId = "")
    {
        // With the default empty requestedTenantId, the query ends in requestedTenantId= with no
        // value. This path starts with a slash, unlike the other two, so it resolves from the host
        // root of BaseAddress rather than from its path.
        return await httpClient.GetFromJsonAsync<List<DtoForOfficeDetail>>(
            $"/general/api/1/Office/getoffices?requestedTenantId={requestedTenantId}").ConfigureAwait(false);
    }

    public async Task<DtoForOfficeDetail> GetOfficeDetailAsync(short officeId)
    {
        return await httpClient.GetFromJsonAsync<DtoForOfficeDetail>
            ($"general/api/1/Office/getoffice?officeId={officeId}").ConfigureAwait(false);
    }
    public async Task<Response> SubmitOfficeDetailAsync(DtoForOfficeDetail office)
    {
        var response = await httpClient.PostAsJsonAsync<DtoForOfficeDetail>($"general/api/1/Office/submitofficedetail", office).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }
}
