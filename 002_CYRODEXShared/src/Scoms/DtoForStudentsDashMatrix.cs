/*
 * Holds the totals for a dashboard: student counts (total, active, dropout, present and absent),
 * staff present and absent counts, and billed and collected amounts.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentsDashMatrix
{
    public int TotalStudents { get; set; }
    public int TotalActiveStudents { get; set; }
    public int TotalDropOutStudents { get; set; }
    public int TotalPresentStudents { get; set; }
    public int TotalAbsentStudents { get; set; }
    public int TotalStaff { get; set; }
    public int TotalPresentStaff { get; set; }
    public int TotalAbsentStaff { get; set; }
    public double TotalBillAmount { get; set; }
    public double TotalCollection { get; set; }
}
