/*
 * Declares async calls to list free types, fetch one by a short key and save one, with the save
 * returning a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IFreeTypeClient
{
    Task<List<DtoForFreeTypes>>  GetAllFreeTypes();
    Task<DtoForFreeTypes> GetFreeTypeAsync(short freeType);
    Task<Shared.Dtos.Response.Response> SubmitFreeTypeAsync(DtoForFreeTypes freeTypes);
}
