/*
 * Pairs a date string with an invoice amount and the amount received.
 */
namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForPaymentDetails
    {
        public string? SaveDate { get; set; }
        public decimal InvoiceAmount { get; set; }
        public decimal ReceivedAmount { get; set; }
    }
}
