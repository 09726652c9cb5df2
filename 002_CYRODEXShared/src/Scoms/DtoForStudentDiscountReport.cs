/*
 * Holds one discount line for a student report: the master record and its reference, the amount,
 * month name, remarks, save date as text, and year and class ids.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentDiscountReport
{
    public int MasterId { get; set; }
    public string? Ref { get; set; }
    public string? RefNo { get; set; }
    public int StudentId { get; set; }
    public decimal Discount { get; set; } = 0;
    public string? MonthName { get; set; }
    public string? Remarks { get; set; }
    public string? SaveDate { get; set; }
    public int YearId { get; set; }
    public int ClassId { get; set; }
}
