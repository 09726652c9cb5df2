/*
 * Describes an item's stock on hand with its rates, tax flag, item type and linked asset, expense
 * and income ids.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemsStock : ClientTenant
    {
        public int ItemsId { get; set; }
        public string? ItemsName { get; set; }
        public decimal Stock { get; set; }
        public int AssetsId { get; set; }
        public int ExpensesId { get; set; }
        public short IncomeId { get; set; }
        public decimal PurchaseRate { get; set; }
        /// <summary>
        /// Named SaleRate here but SalesRate in DtoForItems, so property-name mapping will not pair
        /// them.
        /// </summary>
        public decimal SaleRate { get; set; }
        public bool IsTaxable { get; set; }
        public ItemsType Type { get; set; }
    }

}
