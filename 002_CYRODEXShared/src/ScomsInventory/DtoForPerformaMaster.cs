/*
 * Header of a proforma document, holding its lines in PerformaDetails. It also carries the
 * reference, date, customer account, PAN and address, totals split into taxable and non-taxable
 * parts, and a linked invoice id.
 */
using CYRODEX.Shared.Enum;
using System.Collections.Generic;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForPerformaMaster : Tenant.ClientTenant
    {
        public int MasterId { get; set; }
        public string? RefNo { get; set; }
        public string? SaveDate { get; set; }
        public int AccountId { get; set; }
       public decimal SubTotal { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal NetAmount { get; set; }
        public string? Remarks { get; set; }
        public int InvoiceId { get; set; }
        public string? AccountName { get; set; }
        public string? CustomerPanNo { get; set; }
        public string? CustomerAddress { get; set; }
        public decimal NonTaxableAmount { get; set; }

        /// <summary>
        /// TotalCount is a plain field with no link to the number of entries in PerformaDetails.
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// This list is non-nullable and created empty, so a new master can be filled line by line
        /// without a null check.
        /// </summary>
        public List<DtoForPerformaDetail> PerformaDetails { get; set; } = new List<DtoForPerformaDetail>();
        public int LastUpdatedBy { get; set; }
    }
}
