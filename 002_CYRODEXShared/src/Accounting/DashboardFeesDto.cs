/*
 * Carries one month's Invoice and Receipt totals as decimals, with the month held as a Month
 * string.
 */
namespace CYRODEX.Shared.Accounting;

public class DashboardFeesDto
{
    public string Month { get; set; }
    public decimal Invoice { get; set; }
    public decimal Receipt { get; set; }
}
