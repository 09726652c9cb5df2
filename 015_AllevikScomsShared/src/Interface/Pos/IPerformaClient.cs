/*
 * Declares async reads of performa masters by filter, of one master by id and of its detail lines,
 * plus a submit that returns a Response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

public interface IPerformaClient
{
    Task<IEnumerable<DtoForPerformaMaster>> GetPerformaMastersAsync(PerformaFilter performaFilter);
    Task<DtoForPerformaMaster> GetPerformaAsync(int masterId,string requestTenantId = "");
    Task<IEnumerable<DtoForPerformaDetail>> GetPerformaDetailsAsync(int masterId);
    Task<Response> SubmitPerformaAsync(DtoForPerformaMaster performaMaster);
}
