/*
 * Holds one item's current sales and purchase rates beside proposed new ones for a bulk rate
 * change, with names and codes for the item, category and subcategory.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForBulkItemsRate : ClientTenant
    {
        public int RateId { get; set; }
        public int ItemsId { get; set; }
        public string? ApplicableDate { get; set; }
        public string? ItemsName { get; set; }
        public string? ItemsCode { get; set; }
        public string? CategoryName { get; set; }
        public string? SubCategoryName { get; set; }
        /// <summary>
        /// These rates are float, while DtoForItemsRate uses decimal, so values copied between the
        /// two can pick up binary rounding.
        /// </summary>
        public float SalesRate { get; set; }
        public float PurchaseRate { get; set; }
        public float NewSalesRate { get; set; }
        public float NewPurchaseRate { get; set; }
        public int LastUpdatedBy { get; set; }
    }
}
