/*
 * Bundles one item with lists of units and stock categories, all nullable, so an item form
 * receives them together.
 */
using CYRODEX.Shared.Tenant;
using System.Collections.Generic;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemFormWrapper : ClientTenant
    {
        public DtoForItems? ItemDetails { get; set; }
        public List<DtoForUnitTable>? UnitTables { get; set; }
        public List<DtoForStockCategory>? StockCategories { get; set; }
    }
}
