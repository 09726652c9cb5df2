/*
 * One sale or performa with its header totals, customer details, office and year references and
 * its line list; the header amounts are stored as given, and nothing here derives them from
 * SalesDetails.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSalesMaster
{
    /// <summary>
    /// Starts as an empty list, so a new instance never holds null here until a caller replaces it.
    /// </summary>
    public List<DtoForSalesDetail> SalesDetails { get; set; } = new List<DtoForSalesDetail>();
    public int PerformaId { get; set; }
    public int AccountId { get; set; }
    public string Remarks { get; set; }
    public decimal SubTotal { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal NetAmount { get; set; }
    /// <summary>
    /// SalesType uses the shared PurchaseType enum.
    /// </summary>
    public PurchaseType SalesType { get; set; }
    public string SaveDate { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int VOfficeId { get; set; }
    public int FYearId { get; set; }
    public string AccountName { get; set; }
    public string CustomerAddress { get; set; }
    public string CustomerPanNo { get; set; }
    public int PCount { get; set; }
    public CYRODEX.Shared.Enum.OrgnTypes OrgnTypes { get; set; }
    public decimal Freight { get; set; }
    public int MasterId { get; set; }
    public string Ref { get; set; }
    public int VoucherId { get; set; }
    public string RefNo { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal NonTaxableAmount { get; set; }
    /// <summary>
    /// ItemsId, Rate and Quantity also sit on the header; here Rate is text and Quantity is an int,
    /// unlike the decimal values on each DtoForSalesDetail line.
    /// </summary>
    public int ItemsId { get; set; }
    public string Rate { get; set; }
    public int Quantity { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int IOfficeId { get; set; }
    public short ClassId { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public decimal CashAmount { get; set; }
    public int TotalCount { get; set; }
    public string CreatedByDisplayName { get; set; }
}
