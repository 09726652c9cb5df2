namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSubscriptionDetail
{
    public decimal SubscriptionPrice { get; set; }
    public string SubscriptionType { get; set; }
    public string EndDate { get; set; }
    public string GraceDays { get; set; }
    public string PaymentMethod { get; set; }
    public string PaymentStatus { get; set; }
    public int InvoiceAmount { get; set; }
    public int TaxAmount { get; set; }
    public bool IsTrial { get; set; }
    public decimal Balance { get; set; }
    public string NosOfStudent { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public string DocUrl { get; set; }
    public int TransactionId { get; set; }
    public int AccountId { get; set; }
    public string StartDate { get; set; }
    public int MasterId { get; set; }
    public int SubscriptionId { get; set; }
    public string Heading { get; set; }
    public int InvoiceId { get; set; }
}
