/*
 * Holds one balance sheet row per AccountId: the code, the main and sub ledger names, and Opening,
 * DrAmount, CrAmount and Closing values, all as decimals.
 */
namespace CYRODEX.Shared.Accounting;

public class RepBalancesheetDto
{
    public int AccountId { get; set; }
    public string Code { get; set; }
    public string MainLedger { get; set; }
    public string SubLedger { get; set; }
    public decimal Opening { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public decimal Closing { get; set; }
}
