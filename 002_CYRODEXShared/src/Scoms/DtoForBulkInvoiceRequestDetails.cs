/*
 * Per-student detail row of a bulk invoice request, adding discount values and a rate to the
 * request fields.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForBulkInvoiceRequestDetails
{
    public DateTime RequestedDateTime { get; set; }
    public int MasterId { get; set; }
    public int TypeId { get; set; }
    public string Applicable { get; set; }
    public int ShiftId { get; set; }
    public int ClassId { get; set; }
    public int StudentId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string ClassName { get; set; }
    public string RollNo { get; set; }
    public CYRODEX.Shared.Enum.RequestStatus InvoiceStatus { get; set; }
    public int DiscountPercent { get; set; }
    public int Discount { get; set; }
    /// <summary>
    /// Rate is a string while Discount and DiscountPercent are ints, so callers must convert before
    /// any arithmetic.
    /// </summary>
    public string Rate { get; set; }
}
