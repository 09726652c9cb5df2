/*
 * One line of an intimation: account setup and name, month, year and income type, debit, credit,
 * discount and balance amounts, and a misc bill flag.
 */
namespace CYRODEX.Shared.Scoms;

public class IntimationDetails
{
    public int AccountSetupId { get; set; }
    public decimal AmountBalance { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public int DetailId { get; set; }
    public string AccountName { get; set; }
    public string MonthName { get; set; }
    public short MonthId { get; set; }
    /// <summary>
    /// A short here, whereas InvoiceDetail holds IncomeTypeId as an int.
    /// </summary>
    public short IncomeTypeId { get; set; }
    public decimal Discount { get; set; }
    public int SpaceTimingsId { get; set; }
    public bool IsMiscBill { get; set; }
    public string Year { get; set; }
}
