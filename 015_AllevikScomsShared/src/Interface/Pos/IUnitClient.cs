/*
 * Declares async list, fetch-by-id and submit operations for unit records, with the list returned
 * as a List.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IUnitClient
    {
        Task<List<DtoForUnitTable>> GetUnitsAsync();
        Task<DtoForUnitTable> GetUnitAsync(int unitId);
        Task<Response> SubmitUnitAsync(DtoForUnitTable unit);
    }
}
