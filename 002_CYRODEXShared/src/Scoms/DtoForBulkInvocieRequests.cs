/*
 * Flat row describing a bulk invoice request together with one student's details and the request's
 * progress; it holds data only.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForBulkInvocieRequests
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
    /// <summary>
    /// InvoiceStatus and Status both use the RequestStatus enum, so each starts at that enum's zero
    /// member until set.
    /// </summary>
    public CYRODEX.Shared.Enum.RequestStatus InvoiceStatus { get; set; }
    public int RequestId { get; set; }
    public CYRODEX.Shared.Enum.RequestStatus Status { get; set; }
    /// <summary>
    /// Stored as a double, and nothing here limits it to the range 0 to 100.
    /// </summary>
    public double CompletionPercentage { get; set; }
    public string Month { get; set; }
    public string Year { get; set; }
    public string Group { get; set; }
    public string Shift { get; set; }
}
