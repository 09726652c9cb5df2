/*
 * One invoice line: title, account head, amount and discount for a month, period and income type.
 */
namespace CYRODEX.Shared.Scoms;

public class InvoiceDetail
{
    public int Id { get; set; }
    public string Title { get; set; }
    public decimal Amount { get; set; }
    public string AccountHead { get; set; }
    public short MonthId { get; set; }
    public decimal Discount { get; set; }
    public int DetailId { get; set; }
    public string MonthName { get; set; }
    public string Period { get; set; }
    public int IncomeTypeId { get; set; }
    /// <summary>
    /// Held beside Discount, and nothing in this class ties the two values together.
    /// </summary>
    public decimal DiscountPercentage { get; set; }
}
