/*
 * Holds one purchase line: item, quantity, rate, discount, tax and net amount. It also carries a
 * reference id, item type, linked account ids and the quantity already returned.
 */
using CYRODEX.Shared.Enum;
using System;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForPurchaseDetail : Tenant.ClientTenant
    {
        public int DetailId { get; set; }
        public int MasterId { get; set; }
        public string? SaveDate { get; set; }
        /// <summary>
        /// ItemsId is short here, unlike the int in DtoForPerformaDetail, so item ids above 32767
        /// cannot be carried.
        /// </summary>
        public short ItemsId { get; set; }
        public decimal Quantity { get; set; }

        public decimal Rate { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public decimal NetAmount { get; set; }
        public string? Remarks { get; set; }
        public bool IsTaxable { get; set; }
        public int RefId { get; set; }
        public string? ItemName { get; set; }
        public string? ItemCode { get; set; }
        public int AssetsId { get; set; }
        public int ExpensesId { get; set; }
        public short IncomeId { get; set; }
        public ItemsType Type { get; set; }
        /// <summary>
        /// Kept apart from Quantity; nothing here checks that the returned amount stays within the
        /// purchased one.
        /// </summary>
        public decimal ReturnedQuantity { get; set; }
    }
}
