/*
 * Gives typed access to the library service's sector endpoints through the injected HttpClient.
 * Reads list sectors or fetch one by id, and submits post a sector and return the service's
 * Response.
 */
using System.Net.Http.Json;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library;

public class SectorClient: ISectorClient
{
    private readonly HttpClient httpClient;
    
    public SectorClient(HttpClient httpClient) => this.httpClient = httpClient;
   
    public async Task<List<DtoForSector>> GetSectorsAsync()
    {
        var response = await httpClient.GetFromJsonAsync<List<DtoForSector>>($"library/api/1/Sector/getsectors");
        return response!;
    }
    
    public async Task<DtoForSector> GetSectorAsync(int sectorId)
    {
        // The id goes into the query string, so a call with 5 requests getsector?sectorId=5.
        var response = await httpClient.GetFromJsonAsync<DtoForSector>($"library/api/1/Sector/getsector?sectorId={sectorId}");
        return response!;
    }

    public async Task<Response> SubmitSectorAsync(DtoForSector sector)
    {
        // The body is parsed as a Response whatever status the server returns.
        var response = await httpClient.PostAsJsonAsync("library/api/1/Sector/submitsector", sector);
        return (await response.Content.ReadFromJsonAsync<Response>())!;
    }
}
