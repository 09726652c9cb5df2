/*
 * Declares async calls to save a house, list all houses and fetch one by short id.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.General;

public interface IHouseClient
{
    Task<Response> SubmitHouseAsync(DtoForHouse house);
    Task<List<DtoForHouse>> GetHousesAsync();
    Task<DtoForHouse> GetHouseAsync(short Id);
}
