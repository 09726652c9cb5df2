/*
 * Wraps the general API's address endpoints for the client: states, districts, municipalities and
 * free-text address search, each fetched with one GET on the injected HttpClient and deserialized
 * from JSON. All paths are rooted, so they resolve against the HttpClient's base address host.
 * Only the search overload catches errors and turns 404 or 204 into an empty list. The other
 * methods let HttpRequestException through and return null if the body is the JSON literal null.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Address;
namespace CYRODEX.Client.Services.General;

public class AddressClient(HttpClient httpClient) :IAddressClient
{
    private readonly HttpClient httpClient=httpClient;


    public async Task<List<DtoForGetAllDistricts>> GetAllDistrictsAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGetAllDistricts>>(@"/general/api/1/Address/GetAllDistricts").ConfigureAwait(false);
    }
    public async Task<List<DtoForGetAllMunicipalities>> GetAllMunicipalitiesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGetAllMunicipalities>>(@"/general/api/1/Address/GetAllMunicipalities").ConfigureAwait(false);
    }
    public async Task<List<DtoForGetAllStates>> GetAllStatesAsync()
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGetAllStates>>(@"/general/api/1/Address/GetAllStates").ConfigureAwait(false);
    }
    /// <summary>
    /// The state id travels as a path segment here, while the district filter below goes in the
    /// query string; each form must match its server route.
    /// </summary>
    public async Task<List<DtoForGetDistrictsByState>> GetDistrictsByStateAsync(int stateId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForGetDistrictsByState>>($@"/general/api/1/Address/GetAllDistrictByState/{stateId}").ConfigureAwait(false);
    }
    public async Task<List<DtoForMunicipalitiesByDistrict>> GetMunicipalitiesByDistrictAsync(int districtId)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForMunicipalitiesByDistrict>>(@$"/general/api/1/Address/GetMunicipalitiesByDistrict?districtId={districtId}").ConfigureAwait(false);
    }

    /// <summary>
    /// searchText is escaped before it is added to the query string; a null value sends an
    /// empty search term. A 404 or 204 gives an empty list.
    /// </summary>
    public async Task<List<DtoFoGetAddress>> GetAddressAsync(string searchText)
    {
        try
        {
            using var response = await httpClient.GetAsync(@"/general/api/1/Address/GetAddress?searchText="+Uri.EscapeDataString(searchText ?? string.Empty)).ConfigureAwait(false);
            // 204 is a success code, so EnsureSuccessStatusCode would let it pass and
            // ReadFromJsonAsync would then meet an empty body; checking it first avoids that read.
            if(response.StatusCode==System.Net.HttpStatusCode.NoContent)
                return new List<DtoFoGetAddress>();
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<DtoFoGetAddress>>().ConfigureAwait(false);

        }
        catch(HttpRequestException ex) when(ex.StatusCode==System.Net.HttpStatusCode.NotFound||ex.StatusCode==System.Net.HttpStatusCode.NoContent)
        {
           
            // EnsureSuccessStatusCode throws HttpRequestException with StatusCode set, which is
            // what the filter above tests; a 404 lands here.
            return new List<DtoFoGetAddress>();

        }
        catch(HttpRequestException ex)
        {
            // Other HTTP failures come back as a plain Exception with the original as
            // InnerException, so callers catching HttpRequestException will not see them. JSON or
            // cancellation errors are not caught at all.
            throw new Exception("An error occurred while fetching the address", ex);
        }
    }

    /// <summary>
    /// The whole address list, without a search text.
    /// </summary>
    public async Task<List<DtoFoGetAddress>> GetAddressAsync()
    {
        // This overload has no status handling, so a 404 or 204 throws instead of returning an
        // empty list.
        return await httpClient.GetFromJsonAsync<List<DtoFoGetAddress>>("/general/api/1/Address/GetAddress").ConfigureAwait(false);
    }
}
