/*
 * One salary setup row per PositionID and FyearID, with a decimal basic salary and grade rate and
 * the position's display name.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForSalarySetup : ClientTenant
{
    public int Id { get; set; }
    public int PositionID { get; set; }
    public int FyearID { get; set; }
    public decimal BasicSalary { get; set; }
    public decimal GradeRate { get; set; }
    public bool InDays { get; set; }
    public string PositionName { get; set; }
}
