/*
 * Holds an item type's id and name alongside the inherited tenant data.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemType : ClientTenant
    {
        public int Id { get; set; }
        public string? Name { get; set; }
    }
}
