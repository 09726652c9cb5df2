/*
 * Declares one async call that returns stock summary rows for an office between two dates given as
 * strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

public interface IStockClient
{
    Task<List<DtoForStockSummary>> GetStockSummaryAsync(string fromDate, string toDate, int officeId);
}
