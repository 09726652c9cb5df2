/*
 * Declares async calls to save a religion, fetch one by short id and list religions.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IReligionClient
{
    Task<Response> SubmitReligionAsync(DtoForReligion religion);
    Task<DtoForReligion> GetReligionAsync(short Id);
    Task<List<DtoForReligion>> GetReligionsAsync();
}
