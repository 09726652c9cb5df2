/*
 * Declares a single async call that takes no arguments and returns an inventory overview DTO.
 */
using System.Threading.Tasks;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IInventoryOverviewClient
    {
        Task<DtoForInventoryOverview> GetInventoryOverviewAsync();
    }
}
