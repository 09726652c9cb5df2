/*
 * Requests salary generation for one office, year and YearMonth, giving the number of working days
 * and whether the result is payable.
 */
namespace CYRODEX.Shared.HRM;

public class GenerateSalaryDto
{
    public string YearMonth { get; set; }
    public int WorkingDays { get; set; }
    public int UserId { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
    public bool IsPayable { get; set; }
}
