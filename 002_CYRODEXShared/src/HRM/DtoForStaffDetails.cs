/*
 * Holds one staff member's payroll line: bank and identity details, the list of salary components,
 * and the totals for that line.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForStaffDetails
{
    public string Name { get; set; }
    public string Designation { get; set; }
    public string BankName { get; set; }
    public string BankAc { get; set; }
    public string PanNo { get; set; }
    public List<CYRODEX.Shared.Scoms.DtoForSalaryDetail> Salaries { get; set; }
    public decimal TotalSalary { get; set; }
    public decimal TotalDeduction { get; set; }
    public decimal AdvanceAmount { get; set; }
    /// <summary>
    /// NetAmount is stored here rather than computed, so nothing keeps it equal to TotalSalary
    /// minus TotalDeduction and AdvanceAmount.
    /// </summary>
    public decimal NetAmount { get; set; }
}
