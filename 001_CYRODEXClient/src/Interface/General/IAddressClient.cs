/*
 * Declares async lookups for states, districts and municipalities, either in full or narrowed by
 * the parent's int id, plus address retrieval.
 */
using CYRODEX.Shared.Dtos.Address;

namespace CYRODEX.Client.Interface.General;

public interface IAddressClient
{
    Task<List<DtoForGetAllStates>> GetAllStatesAsync();
    Task<List<DtoForGetAllDistricts>> GetAllDistrictsAsync();
    Task<List<DtoForGetDistrictsByState>> GetDistrictsByStateAsync(int stateId);
    Task<List<DtoForGetAllMunicipalities>> GetAllMunicipalitiesAsync();
    Task<List<DtoForMunicipalitiesByDistrict>> GetMunicipalitiesByDistrictAsync(int districtId);
    /// <summary>
    /// Takes search text, while the parameterless overload takes no filter; both return
    /// DtoFoGetAddress lists.
    /// </summary>
    Task<List<DtoFoGetAddress>> GetAddressAsync(string searchText);

    Task<List<DtoFoGetAddress>> GetAddressAsync();
}
