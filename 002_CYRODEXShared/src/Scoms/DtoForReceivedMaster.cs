/*
 * Holds one received-money master record for a tenant, with its amounts, flags and one attached
 * detail object; it derives from ClientTenant.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForReceivedMaster : ClientTenant
{
    public int MasterID { get; set; }
    public string Ref { get; set; }
    public int RefNo { get; set; }
    public int StudentId { get; set; }
    public int ClassId { get; set; }
    public string SaveDate { get; set; }
    public string DueDate { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public decimal DrTax { get; set; }
    public decimal CrTax { get; set; }
    public decimal Discount { get; set; }
    public decimal Fine { get; set; }
    public decimal Balance { get; set; }
    public string MonthName { get; set; }
    public string Remarks { get; set; }
    public short SmsSent { get; set; }
    public bool Posted { get; set; }
    public short PCount { get; set; }
    public short UserID { get; set; }
    public short OfficceId { get; set; }
    public short IOfficeID { get; set; }
    public bool IRD_Posted { get; set; }
    public bool IsUp { get; set; }
    public short PUserID { get; set; }
    public string PDate { get; set; }
    public short ContraID { get; set; }
    /// <summary>
    /// Defaults to true, so a new instance reads as paid until a caller sets it to false.
    /// </summary>
    public bool IsPaid { get; set; } = true;
    public decimal TenderAmt { get; set; }

    /// <summary>
    /// Starts as a new DtoForReceivedDetails, so it is not null on a fresh instance; it holds one
    /// detail, not a list.
    /// </summary>
    public DtoForReceivedDetails ReceivedDetails { get; set; } = new DtoForReceivedDetails();
}
