using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    /// <summary>
    /// Links an item category to its item type and to income, expense and asset account ids, with
    /// category and asset names for display.
    /// </summary>
    public class DtoForItemsCategory : ClientTenant
    {
        public int CategoryId { get; set; }
        public ItemsType Type { get; set; }
        /// <summary>
        /// IncomeId is int here but short in DtoForItems.
        /// </summary>
        public int IncomeId { get; set; }
        public int ExpensesId { get; set; }
        public int AssetsId { get; set; }
        public string? CategoryName { get; set; }
        public string? AssetsName { get; set; }
    }
}
