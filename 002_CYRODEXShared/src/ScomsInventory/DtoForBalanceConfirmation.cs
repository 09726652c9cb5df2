/*
 * Two plain data holders for a balance confirmation. One is a request naming the tenant, date
 * range, account, office and staff. The other is a result holding sales, proforma and purchase
 * totals, the opening and ledger balances, and an optional HTML template. Dates travel as strings,
 * so their format is set by whoever fills them.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForBalanceConfirmation
    {
        public decimal SalesSubTotal { get; set; }
        public decimal SalesDiscount { get; set; }
        public decimal SalesTax { get; set; }
        public decimal TaxableSalesAmount { get; set; }
        public decimal SalesNetAmount { get; set; }
        public decimal ProformaSubTotal { get; set; }
        public decimal ProformaDiscount { get; set; }
        public decimal ProformaTax { get; set; }
        public decimal TaxableProformaAmount { get; set; }
        public decimal ProformaNetAmount { get; set; }
        public decimal PurchaseSubTotal { get; set; }
        public decimal PurchaseDiscount { get; set; }
        public decimal PurchaseTax { get; set; }
        public decimal PurchaseNetAmount { get; set; }
        public decimal OpeningBalance { get; set; }
        public decimal LedgerBalance { get; set; }
        public string? HtmlTemplate { get; set; }
    }

    /// <summary>
    /// Holds the inputs for a balance confirmation; TenantId and both dates are nullable strings
    /// with no format check here.
    /// </summary>
    public class BalanceConfirmationRequest
    {
        public string? TenantId { get; set; }
        public string? FromDate { get; set; }
        public string? ToDate { get; set; }
        public int AccountId { get; set; }
        public short OfficeId { get; set; }
        public int StaffId { get; set; }
        public bool WithTemplate { get; set; }
    }
}
