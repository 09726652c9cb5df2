/*
 * Asks to set a subscription's payment status, giving a transaction id, a short VOfficeId and the
 * acting staff id.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class UpdatePaymentStatusRequestDto
{
    public int SubscriptionId { get; set; }
    public string TransactionId { get; set; }
    public SubscriptionPaymentStatus PaymentStatus { get; set; }
    public short VOfficeId { get; set; }
    public int StaffId { get; set; }
}
