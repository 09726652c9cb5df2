namespace CYRODEX.Shared.HRM;

public class StaffOverTimeDto
{
    public int TypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public double Hours { get; set; }
}
