/*
 * Holds one proforma line: item, quantity, rate, subtotal, discount, tax, net amount and tax flag,
 * with item name, codes and a serial number.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForPerformaDetail : Tenant.ClientTenant
    {
        public int DetailId { get; set; }
        public int MasterId { get; set; }
        public string? SaveDate { get; set; }
        public int ItemsId { get; set; }
        public decimal Quantity { get; set; }

        public decimal Rate { get; set; }
        /// <summary>
        /// Every amount is stored as given; no arithmetic here ties SubTotal, Discount, Tax and
        /// NetAmount together.
        /// </summary>
        public decimal SubTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public decimal NetAmount { get; set; }
        public string? Remarks { get; set; }
        public bool IsTaxable { get; set; }
        public string? ItemName { get; set; }
        public string? ItemCode { get; set; }
        public string? HsCode { get; set; }
        public int SN { get; set; }

        /// <summary>
        /// The percentage sits beside the absolute Discount, and nothing here keeps the two in
        /// step.
        /// </summary>
        public decimal DiscountPercent {  get; set; } 
    }
}
