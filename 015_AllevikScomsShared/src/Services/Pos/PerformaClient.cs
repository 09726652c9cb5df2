/*
 * Wraps the POS Performa HTTP endpoints: each method sends one request through the injected
 * HttpClient and deserializes the JSON reply into the shared DTOs or a Response. The relative
 * paths resolve only if the injected client has a BaseAddress set.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;
using System;
using System.Collections.Generic;
using System.Net.Http.Json;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Services.Pos;

public class PerformaClient : IPerformaClient
{
    /// <summary>
    /// Supplied by the caller and never disposed here, so its lifetime is managed outside this
    /// class.
    /// </summary>
    private HttpClient httpClient;

    public PerformaClient(HttpClient httpClient)
    {
        this.httpClient = httpClient;
    }

    public async Task<IEnumerable<DtoForPerformaMaster>> GetPerformaMastersAsync(PerformaFilter performaFilter)
    {
        // PostAsJsonAsync does not check the status code, so the body of an error reply still goes
        // to the deserializer.
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Performa/getperformamasters", performaFilter).ConfigureAwait(false);
        return await response.Content.ReadFromJsonAsync<IEnumerable<DtoForPerformaMaster>>().ConfigureAwait(false);
    }
    public async Task<DtoForPerformaMaster> GetPerformaAsync(int masterId, string requestTenantId = "")
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status, unlike the two
        // POST methods here.
        return await httpClient.GetFromJsonAsync<DtoForPerformaMaster>($"pos/api/1/Performa/getperforma?masterId={masterId}&requestTenantId={requestTenantId}").ConfigureAwait(false);
    }
    public async Task<IEnumerable<DtoForPerformaDetail>> GetPerformaDetailsAsync(int masterId)
    {
        return await httpClient.GetFromJsonAsync<IEnumerable<DtoForPerformaDetail>>($"pos/api/1/Performa/getperformadetails?masterId={masterId}").ConfigureAwait(false);
    }
    public async Task<Response> SubmitPerformaAsync(DtoForPerformaMaster performaMaster)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Performa/submitperforma", performaMaster).ConfigureAwait(false);
        // Returns the server's Response body whatever the status code.
        return await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);
    }
}
