namespace CYRODEX.Shared.HRM;

public class DtoForSalaryWrapper
{
    public string SalariesDetails { get; set; }
    public string SalaryHeads { get; set; }
}
