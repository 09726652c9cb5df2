namespace CYRODEX.Shared.ScomsInventory;

public class UpdatePaymentStatusRequestDto
{
    public int SubscriptionId { get; set; }
    public int TransactionId { get; set; }
    public string PaymentStatus { get; set; }
    public short VOfficeId { get; set; }
    public int StaffId { get; set; }
}
