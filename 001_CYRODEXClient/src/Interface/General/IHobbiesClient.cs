/*
 * Declares async calls to list hobbies, fetch one by int id and save one.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IHobbiesClient
{
    Task<List<DtoForHobbies>> GetAllHobbiesAsync();
    Task<DtoForHobbies> GetHobbyAsync(int hobbyId);
    Task<Shared.Dtos.Response.Response> SubmitHobbyAsync(DtoForHobbies hobby);
}
