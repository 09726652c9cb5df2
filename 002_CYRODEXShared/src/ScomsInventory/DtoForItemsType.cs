/*
 * Holds an item type's id and name, the same shape as DtoForItemType under different property
 * names.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemsType : ClientTenant
    {
        public int TypeId { get; set; }        
        public string? TypeName { get; set; }    
    }
}
