/*
 * Declares async calls to save group types, list all of them or those for a class, and fetch one
 * either by short id or by a name string.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IGroupTypeClient
{
    Task<Shared.Dtos.Response.Response> SubmitGroupAsync(DtoForGroupType groupType);
    Task<List<DtoForGroupType>> GetGroupsAsync();
    Task<DtoForGroupType> GetGroupAsync(short Id);
    Task<DtoForGroupType> GetGroupAsync(string groupName);
    Task<List<DtoForGroupType>> GetGroupsByClassAsync(short classId);
}
