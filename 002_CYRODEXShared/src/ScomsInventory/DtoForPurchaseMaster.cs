/*
 * One purchase with its header amounts, office, year and account references, and the lines it
 * contains; the amounts are plain settable values, and nothing here computes or checks SubTotal,
 * Tax, Discount, Freight or NetAmount against the lines.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.ScomsInventory;

public class DtoForPurchaseMaster
{
    public PurchaseType PurchaseType { get; set; }
    public string PurchaseDate { get; set; }
    public decimal SubTotal { get; set; }
    public decimal Tax { get; set; }
    public decimal Discount { get; set; }
    public decimal NetAmount { get; set; }
    /// <summary>
    /// Starts as an empty list, so a new instance never holds null here until a caller assigns it.
    /// </summary>
    public List<DtoForPurchaseDetail> PurchaseDetails { get; set; } = new List<DtoForPurchaseDetail>();
    public int CreatedBy { get; set; }
    public DateTime CreatedDateTime { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public int VOfficeId { get; set; }
    public int FYearId { get; set; }
    public string AccountName { get; set; }
    public CYRODEX.Shared.Enum.OrgnTypes OrgnTypes { get; set; }
    public string PurchaseBillNo { get; set; }
    public short AccountId { get; set; }
    public string Remarks { get; set; }
    public decimal Freight { get; set; }
    public int MasterId { get; set; }
    public string Ref { get; set; }
    public int VoucherId { get; set; }
    public int TotalCount { get; set; }
    public string RefNo { get; set; }
    public string SupplierPanNo { get; set; }
    public string SaveDate { get; set; }
}
