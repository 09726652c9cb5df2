/*
 * Edits an existing fee receipt identified by MasterId, carrying a new amount, discount, account,
 * remarks and month name.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFeeReceivedUpdate
{
    public int MasterId { get; set; }
    public int UserId { get; set; }
    public decimal Discount { get; set; }
    public decimal Amount { get; set; }
    public string Remarks { get; set; }
    public int AccountId { get; set; }
    public string TenantId { get; set; }
    public string MonthName { get; set; }
}
