/*
 * One day book summary row: a particular with Amt, ReverseAmt and Balance as decimals.
 */
namespace CYRODEX.Shared.Scoms.Reports;

public class DayBookSummaryDto
{
    public string Particular { get; set; }
    public decimal Amt { get; set; }
    public decimal ReverseAmt { get; set; }
    public decimal Balance { get; set; }
}
