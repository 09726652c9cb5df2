/*
 * Declares async calls to save, fetch by short id, list and delete occupations, with save and
 * delete each returning a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IOccupationClient
{
    Task<Response> SubmitOccupationAsync(DtoForOccupation occupation);
    Task<DtoForOccupation> GetOccupationAsync(short Id);
    Task<List<DtoForOccupation>> GetOccupationsAsync();
    Task<Response> DeleteOccupationAsync(short id);
}
