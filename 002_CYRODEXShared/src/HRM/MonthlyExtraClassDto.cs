/*
 * Records a staff member's extra classes for a YearMonth as a Quantity and a Rate, both doubles;
 * no total is stored.
 */
namespace CYRODEX.Shared.HRM;

public class MonthlyExtraClassDto
{
    public int TypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string YearMonth { get; set; }
    public double Rate { get; set; }
    public double Quantity { get; set; }
    public int StaffId { get; set; }
    public string StaffName { get; set; }
}
