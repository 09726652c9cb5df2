/*
 * Wraps an injected HttpClient as a stateless JSON client for item endpoints under pos/api/1/Item,
 * with relative paths resolved against the client's base address. Lookups are GET requests with
 * query-string parameters that are deserialized directly. Filters and items are POSTed as JSON
 * bodies, and the reply is read back as items or a Response.
 */
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;
using Allevik.Scoms.Shared.Interface.Pos;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Json;

namespace Allevik.Scoms.Shared.Services.Pos;

public class ItemClient(HttpClient httpClient) : IItemClient
{
    public async Task<IEnumerable<DtoForItems>?> GetItemsAsync(ItemsFilter itemsFilter)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Item/getitems", itemsFilter).ConfigureAwait(false);
        var items = await response.Content.ReadFromJsonAsync<IEnumerable<DtoForItems>>().ConfigureAwait(false);

        return items;
    }
    public async Task<DtoForItems?> GetItemAsync(int itemId)
    {
        // GetFromJsonAsync throws HttpRequestException on a non-success status. It returns null
        // only when the body is the JSON literal null.
        var item = await httpClient.GetFromJsonAsync<DtoForItems>($"pos/api/1/Item/getitem?itemId={itemId}").ConfigureAwait(false);

        return item;
    }
    public async Task<Response?> SubmitItemAsync(DtoForItems item)
    {
        var response = await httpClient.PostAsJsonAsync("pos/api/1/Item/submititem", item).ConfigureAwait(false);
        var result = await response.Content.ReadFromJsonAsync<Response>().ConfigureAwait(false);

        return result;
    }
    public async Task<IEnumerable<DtoForItems>?> GetSalableItemsWithStockAsync(int officeId, TransactionStockType transactionStockType)
    {
        // The enum is interpolated through ToString, so a defined value travels as its name, not
        // its number.
        var items = await httpClient.GetFromJsonAsync<IEnumerable<DtoForItems>>($"pos/api/1/Item/getsalableitemswithstock?officeId={officeId}&transactionStockType={transactionStockType}").ConfigureAwait(false);

        return items;
    }
}
