/*
 * Posts a materialized views filter as JSON to a POS inventory report endpoint through the
 * injected HttpClient and reads the reply as a sequence of view records.
 */
using System.Net.Http;
using System.Net.Http.Json;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface.Pos;

namespace Allevik.Scoms.Shared.Services.Pos
{
    public class InventoryReportClient(HttpClient httpClient) : IInventoryReportClient
    {
        public async Task<IEnumerable<DtoForMaterializedViews>?> GetMaterializedViewsAsync(MaterializedViewsFilter materializedViewsFilter)
        {
            var response = await httpClient.PostAsJsonAsync("pos/api/1/InventoryReport/getmaterializedviews", materializedViewsFilter).ConfigureAwait(false);
            // A JSON null body yields null rather than an empty sequence.
            return await response.Content.ReadFromJsonAsync<IEnumerable<DtoForMaterializedViews>>();
        }
    }
}
