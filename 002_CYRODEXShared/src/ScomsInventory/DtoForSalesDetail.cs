/*
 * One sales line: item identity, quantity, rates, taxable and non-taxable amounts, discount and
 * totals, returned quantity and linked account ids, all held as given rather than computed.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class DtoForSalesDetail
{
    public int ItemsId { get; set; }
    public string ItemName { get; set; }
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
    public decimal SubTotal { get; set; }
    public bool IsTaxable { get; set; }
    public decimal Tax { get; set; }
    public decimal NetAmount { get; set; }
    public decimal Discount { get; set; }
    public decimal DiscountPercent { get; set; }
    public string Remarks { get; set; }
    /// <summary>
    /// SalesRate and Stock are text, unlike the decimal Rate and Quantity.
    /// </summary>
    public string SalesRate { get; set; }
    /// <summary>
    /// ItemName and ItemsName, like ItemsCode and ItemCode, are separate properties, and nothing
    /// here keeps each pair equal.
    /// </summary>
    public string ItemsName { get; set; }
    public string ItemsCode { get; set; }
    public decimal ReturnedQuantity { get; set; }
    public int DetailId { get; set; }
    public int AssetsId { get; set; }
    public int ExpensesId { get; set; }
    public int IncomeId { get; set; }
    public string Ref { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal NonTaxableAmount { get; set; }
    public string Stock { get; set; }
    public string ItemCode { get; set; }
    public int SN { get; set; }
}
