/*
 * Reads groups from the general API by Id, by class, or as a full list, and submits a group,
 * turning the reply body into a Response. The reads let status failures surface as
 * HttpRequestException from GetFromJsonAsync.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class GroupTypeClient(HttpClient httpClient) : IGroupTypeClient
{
    public async Task<DtoForGroupType> GetGroupAsync(short Id)
    {
        return await httpClient.GetFromJsonAsync<DtoForGroupType>($"general/api/1/Groups/getgroup?Id={Id}").ConfigureAwait(false);
    }

    public Task<DtoForGroupType> GetGroupAsync(string groupName)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns whatever list the server sends for classId; no filtering or ordering happens on the
    /// client.
    /// </summary>
    public async Task<List<DtoForGroupType>> GetGroupsByClassAsync(short classId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGroupType>>($"general/api/1/Groups/getgroupsbyclass?classId={classId}").ConfigureAwait(false);
    }

    public async Task<List<DtoForGroupType>> GetGroupsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGroupType>>("general/api/1/Groups/getgroups").ConfigureAwait(false);
    }

    /// <summary>
    /// Case-insensitive options let reply properties bind to Response whether they arrive in
    /// camelCase or PascalCase.
    /// </summary>
    public async Task<Response?> SubmitGroupAsync(DtoForGroupType groupType)
    {
        var response = await httpClient.PostAsJsonAsync("/general/api/1/Groups/submitgroup", groupType).ConfigureAwait(false);
        var context = await response.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }
}
