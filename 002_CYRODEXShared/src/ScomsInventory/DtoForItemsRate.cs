/*
 * Holds one dated rate entry for an item: purchase rate, sales rate and discount as decimals, with
 * the item name and last editor id.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForItemsRate : ClientTenant
    {
        public int RateId { get; set; }
        public int ItemsId { get; set; }
        /// <summary>
        /// The applicable date is a string whose format is not checked here.
        /// </summary>
        public string? ApplicableDate { get; set; }
        public decimal PurchaseRate { get; set; }
        public decimal SalesRate { get; set; }
        public decimal Discount { get; set; }
        public string? ItemsName { get; set; }
        public int LastUpdatedBy { get; set; }
    }
}
