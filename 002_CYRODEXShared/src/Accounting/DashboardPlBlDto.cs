/*
 * Carries one month's Income, Expenses, Assets and Liabilities totals as decimals, with the month
 * kept as a string.
 */
namespace CYRODEX.Shared.Accounting;

public class DashboardPlBlDto
{
    public string Month { get; set; }
    public decimal Income { get; set; }
    public decimal Expenses { get; set; }
    public decimal Assets { get; set; }
    public decimal Liabilities { get; set; }
}
