namespace CYRODEX.Shared.HRM;

public class DtoForStaffBaseSalary
{
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
