/*
 * Declares async calls to save a nationality, list nationalities and fetch one by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface INationalityClient
{
    Task<Response> SubmitNationalityAsync(DtoForNationality nationality);
    Task<List<DtoForNationality>> NationalitiesAsync();
    Task<DtoForNationality> GetNationalityAsync(short Id);
}
