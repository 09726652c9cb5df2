/*
 * One subscription record: price, type, dates, grace days, payment method and status, invoice, tax
 * and balance amounts, a trial flag, student count, document link, transaction id and related ids.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSubscriptionDetail
{
    public decimal SubscriptionPrice { get; set; }
    public CYRODEX.Shared.Enum.SubscriptionType SubscriptionType { get; set; }
    /// <summary>
    /// EndDate and StartDate are strings, so nothing here parses them or checks that the start
    /// comes before the end.
    /// </summary>
    public string EndDate { get; set; }
    public int GraceDays { get; set; }
    public SubscriptionPaymentMethod PaymentMethod { get; set; }
    public SubscriptionPaymentStatus PaymentStatus { get; set; }
    public decimal InvoiceAmount { get; set; }
    public decimal TaxAmount { get; set; }
    public bool IsTrial { get; set; }
    public decimal Balance { get; set; }
    public int NosOfStudent { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public string DocUrl { get; set; }
    public string TransactionId { get; set; }
    public int AccountId { get; set; }
    public string StartDate { get; set; }
    public int MasterId { get; set; }
    public int SubscriptionId { get; set; }
    public string Heading { get; set; }
    public int InvoiceId { get; set; }
}
