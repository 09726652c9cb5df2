/*
 * Wraps the POS item-type endpoints over the injected HttpClient: two GETs deserialize type DTOs,
 * and one POST sends a DTO and reads back a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Net.Http.Json;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Services.Pos;

public class ItemsTypeClient(HttpClient httpClient) : IItemsTypeClient
{
    public async Task<IEnumerable<DtoForItemsType>> GetTypesAsync()
    {


        var categories = await httpClient
                                .GetFromJsonAsync<IEnumerable<DtoForItemsType>>("pos/api/1/ItemsType/gettypes")
                                .ConfigureAwait(false);


        return categories;
    }

    public async Task<DtoForItemsType> GetTypeAsync(int typeId)
    {
        // Throws HttpRequestException on a non-success status, and returns null if the body is
        // JSON null.
        var response = await httpClient.GetFromJsonAsync<DtoForItemsType>($"pos/api/1/ItemsType/gettype?typeId={typeId}")
                                .ConfigureAwait(false);

        return response;
    }

    public async Task<Response> SubmitTypeAsync(DtoForItemsType itemsType)
    {
        // The status code is not checked here, so the body is deserialized as Response whether the
        // call succeeded or failed.
        var response = await httpClient
                                .PostAsJsonAsync("pos/api/1/ItemsType/submittype", itemsType)
                                .ConfigureAwait(false);

        return await response.Content
            .ReadFromJsonAsync<Response>()
            .ConfigureAwait(false);
    }

}
