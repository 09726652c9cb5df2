/*
 * Describes a tenant's purchase bill. DtoForPurchase is the header, with bill and reference
 * numbers, date, account, money totals, audit fields and its lines in PurchaseDetails.
 * DtoForPurchaseItemDetails is a flat item row that carries a MasterId.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForPurchase : ClientTenant
    {
        public int MasterId { get; set; }
        public string? BillNo { get; set; }
        public string? RefNo { get; set; }
        public string? SaveDate { get; set; }
        public short AccountId {  get; set; }
        public decimal Amount {  get; set; }
        public decimal Discount {  get; set; }
        public decimal TaxAmount {  get; set; }
        /// <summary>
        /// Neither class computes this, so it holds only what the caller sets, not a value derived
        /// from Amount, Discount and TaxAmount.
        /// </summary>
        public decimal NetAmount {  get; set; }

        public string? AccountName { get; set; }
        public string? Remarks { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

        public int AssetsId { get; set; }
        public int ExpensesId {  get; set; }
        public short IncomeId {  get; set; }
        public int CreatedBy { get; set; }
        public int ModifiedBy { get; set; }

        public int VMasterId { get; set; }
        public int UserId { get; set; }
        public PurchaseType PurchaseType { get; set; }

        public short VOfficeId { get; set; }
        public short FYearId { get; set; }

        /// <summary>
        /// Starts empty, so a header with no lines gives an empty list rather than null.
        /// </summary>
        public List<DtoForPurchaseDetail> PurchaseDetails { get; set; } = new List<DtoForPurchaseDetail>();
    }

    public class DtoForPurchaseItemDetails : ClientTenant
    {
        public int DetailId { get; set; }
        public int MasterId { get; set; }
        public string? ItemName { get; set; }
        public string? RefNo { get; set; }
        public decimal Quantity { get; set; }
        public decimal Rate { get; set; }
        /// <summary>
        /// Stored as given; nothing here checks that it equals Quantity times Rate.
        /// </summary>
        public decimal Amount { get; set; }

        public int AssetsId { get; set; }
        public int ExpensesId { get; set; }

        public short IncomeId { get; set; }
    }
}
