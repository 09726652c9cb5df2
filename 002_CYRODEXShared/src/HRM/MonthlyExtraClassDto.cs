namespace CYRODEX.Shared.HRM;

public class MonthlyExtraClassDto
{
    public int TypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string YearMonth { get; set; }
    public decimal Rate { get; set; }
    public decimal Quantity { get; set; }
}
