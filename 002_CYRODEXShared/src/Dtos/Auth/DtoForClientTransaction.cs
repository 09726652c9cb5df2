/*
 * One billing transaction line for a tenant and product, with quantity, rate, debit, credit, VAT,
 * total and balance amounts held as decimal. It carries no validation attributes, so every value
 * arrives as supplied.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForClientTransaction
    {

        public Guid TransactionId { get; set; }
        public Guid TenantId { get; set; }
        public Guid ProductId { get; set; }
        public string InvoiceNo { get; set; }
        /// <summary>
        /// SaveDate is a plain string, so its format is set by whoever fills it, unlike the typed
        /// DateTime stamps below.
        /// </summary>
        public string SaveDate { get; set; }
        public TenantTransactionType TransactionType { get; set; }
        public string Description { get; set; }
        public int Quantity { get; set; }
        public decimal Rate { get; set; }
        public decimal DrAmount { get; set; }
        public decimal Vat { get; set; }
        public decimal CrAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal Balance { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime ModifyDateTime { get; set; }
        public bool Verified { get; set; }
        public short MonthId { get; set; }
        public short FiscalId { get; set; }
        public PaymentType PaymentType { get; set; }

        public string ProductName { get; set; }
    }
}
