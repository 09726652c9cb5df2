namespace CYRODEX.Shared.HRM;

public class DtoForStaffDetails
{
    public string Name { get; set; }
    public string Designation { get; set; }
    public string BankName { get; set; }
    public string BankAc { get; set; }
    public string PanNo { get; set; }
    public string Salaries { get; set; }
    public decimal TotalSalary { get; set; }
    public string TotalDeduction { get; set; }
    public decimal AdvanceAmount { get; set; }
    public decimal NetAmount { get; set; }
}
