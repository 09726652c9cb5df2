/*
 * Carries one month's Cash and Bank totals as decimals, with the month held as a Month string.
 */
namespace CYRODEX.Shared.Accounting;

public class DashboardCbDto
{
    public string Month { get; set; }
    public decimal Cash { get; set; }
    public decimal Bank { get; set; }
}
