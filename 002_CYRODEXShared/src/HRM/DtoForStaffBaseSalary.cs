/*
 * Gives one staff member's basic salary and grade rate for an office and year, with name, position
 * and department text for display.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForStaffBaseSalary
{
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int StaffId { get; set; }
    public string DisplayName { get; set; }
    public string PositionName { get; set; }
    public string DepartmentName { get; set; }
    public decimal BasicSalary { get; set; }
    public decimal GradeRate { get; set; }
}
