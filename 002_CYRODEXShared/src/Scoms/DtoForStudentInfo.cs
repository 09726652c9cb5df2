/*
 * Summarises a student for lists: name, class, section, roll number, bus stop id, DsBr, amount,
 * status and class change status. DtoForStudentInfoInvoiceProcessing and
 * StudentInfoForBulkAccountSetup build on it.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentInfo
{
    public int StudentId { get; set; }
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? ClassName { get; set; }
    public string? SectionName { get; set; }
    public short RollNo { get; set; } = 0;
    public int BusStopId { get; set; } = 0;
    public string DsBr { get; set; }
    public decimal Amount { get; set; }
    public string? Dob { get; set; }
    public string? Photo { get; set; }
    public string? IsActive { get; set; }
    public string? Gender { get; set; }
    public string Status { get; set; }
    public StudentClassChangeStatus ClassChangeStatus { get; set; }
}
