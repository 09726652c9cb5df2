/*
 * Holds a sales invoice for printing: number, type and two date forms, customer name, address and
 * PAN, totals as decimals, print count, who printed it and when, and the detail lines.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class PrintSalesDto
{
    public string InvoiceDate { get; set; }
    public string InvoiceDateAd { get; set; }
    public string InvoiceType { get; set; }
    public string InvoiceNo { get; set; }
    public string CustomerName { get; set; }
    public string CustomerAddress { get; set; }
    public string CustomerPanNo { get; set; }
    public string Remarks { get; set; }
    public string InWords { get; set; }
    /// <summary>
    /// SubTotal, Discount, TaxableAmount, NonTaxableAmount, TaxAmount and GrandTotal are separate
    /// stored values; nothing here derives one from another, so whoever fills them must keep them
    /// consistent.
    /// </summary>
    public decimal SubTotal { get; set; }
    public decimal Discount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal NonTaxableAmount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal GrandTotal { get; set; }
    public int PCount { get; set; }
    public string PrintedBy { get; set; }
    public string PrintedDateTime { get; set; }
    public string PrintDateBsAd { get; set; }
    public List<CYRODEX.Shared.ScomsInventory.DtoForSalesDetail> Details { get; set; }
}
