/*
 * One advance-generated invoice row: save date, student, class, month and account names as text,
 * with debit, credit, discount and fine amounts as decimals.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForAdvanceGeneratedInvoices
{
    public string SaveDate { get; set; }
    public string StudentName { get; set; }
    public string ClassName { get; set; }
    public string MonthName { get; set; }
    public string AccountName { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public decimal Discount { get; set; }
    public decimal Fine { get; set; }
}
