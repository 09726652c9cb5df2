/*
 * Reads and submits unit-table records over HTTP through a caller-supplied HttpClient, whose base
 * address must be set for these relative paths to resolve. All three calls use one endpoint, and a
 * unitId query selects a single record.
 */
using System.Net.Http.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface.Pos;

namespace Allevik.Scoms.Shared.Services.Pos;

public class UnitClient : IUnitClient
{
    private readonly HttpClient httpClient;

    public UnitClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }
    public async Task<List<DtoForUnitTable>> GetUnitsAsync()
    {
        // GetFromJsonAsync throws on a non-success status instead of returning an empty list.
        return await httpClient.GetFromJsonAsync<List<DtoForUnitTable>>("pos/api/1/UnitsTable/unit").ConfigureAwait(false);
    }
    public async Task<DtoForUnitTable> GetUnitAsync(int unitId)
    {
        return await httpClient.GetFromJsonAsync<DtoForUnitTable>($"pos/api/1/UnitsTable/unit?unitId={unitId}").ConfigureAwait(false);
    }
   
    public async Task<Response> SubmitUnitAsync(DtoForUnitTable unit)
    {
        var r = await httpClient.PostAsJsonAsync("pos/api/1/UnitsTable/unit", unit).ConfigureAwait(false);
        // No status check comes before this, so the body of an error response is also parsed as a
        // Response.
        return await r.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
   
}
