/*
 * One account line of a payment: account id, amount and discount, all kept as decimals.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForPaymentAccount
{
    public int AccountId { get; set; }
    public decimal Amount { get; set; }
    public decimal DiscountAmount { get; set; }
}
