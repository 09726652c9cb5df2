/*
 * Declares async list, fetch-by-id and submit operations for item types, with the submit returning
 * a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IItemsTypeClient
    {
        Task<IEnumerable<DtoForItemsType>> GetTypesAsync();
        Task<DtoForItemsType> GetTypeAsync(int typeId);
        Task<Response> SubmitTypeAsync(DtoForItemsType itemsType);
    }
}
