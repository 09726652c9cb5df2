/*
 * Declares one async call that takes a materialized views filter and returns a sequence of
 * materialized view DTOs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos;

public interface IInventoryReportClient
{
    Task<IEnumerable<DtoForMaterializedViews>> GetMaterializedViewsAsync(MaterializedViewsFilter materializedViewsFilter);
}
