/*
 * Records a staff member's overtime hours for a YearMonth, office and year; Hours is a double, so
 * fractions of an hour are kept.
 */
namespace CYRODEX.Shared.HRM;

public class StaffOverTimeDto
{
    public int TypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public double Hours { get; set; }
    public int StaffId { get; set; }
    public string StaffName { get; set; }
    public string YearMonth { get; set; }
}
