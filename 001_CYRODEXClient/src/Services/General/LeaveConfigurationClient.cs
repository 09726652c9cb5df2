/*
 * Wraps the leave-configuration HTTP API. Two POST methods send one or many configurations and
 * parse the reply body into a Response. Two GET methods read configurations by year or by id. All
 * four share the injected HttpClient, which resolves their relative paths.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.HRM.Leave;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class LeaveConfigurationClient:ILeaveConfigurationClient
{
    private readonly HttpClient httpClient;
    public LeaveConfigurationClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }
    public async Task<Response> SubmitAsync(DtoForLeaveConfiguration leaveConfiguration)
    {
        var response = await httpClient.PostAsJsonAsync("general/api/1/LeaveConfigurations/submit", leaveConfiguration).ConfigureAwait(false);
        // The body is read and parsed whatever the status code, so an error reply still becomes a
        // Response if its JSON fits.
        var content = await response.Content.ReadAsStringAsync();
        // Case-insensitive matching lets camelCase JSON names bind to the Response members.
        return JsonSerializer.Deserialize<Response>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }
    public async Task<Response> BatchCreateAsync(List<DtoForLeaveConfiguration> leaveConfiguration)
    {
        var response = await httpClient.PostAsJsonAsync("general/api/1/LeaveConfigurations/batchcreate", leaveConfiguration).ConfigureAwait(false);
        var content = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true })!;
    }
    public async Task<List<DtoForLeaveConfiguration>>GetLeaveConfigurationsAsync(int yearId)
    {
        // GetFromJsonAsync throws on a non-success status, unlike the POST methods above.
        return await httpClient.GetFromJsonAsync<List<DtoForLeaveConfiguration>>($"general/api/1/LeaveConfigurations/configurations?yearId={yearId}").ConfigureAwait(false);
    }
    public async Task<DtoForLeaveConfiguration>GetLeaveConfigurationAsync(int id)
    {
        return await httpClient.GetFromJsonAsync<DtoForLeaveConfiguration>($"general/api/1/LeaveConfigurations/configuration?id={id}").ConfigureAwait(false);
    }
}
