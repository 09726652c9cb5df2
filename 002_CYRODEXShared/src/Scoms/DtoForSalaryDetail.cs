/*
 * Holds one salary detail line: the SmId it shares with DtoForSalaryMain, staff, account and head,
 * debit and credit amounts, plus amount, deduction and a taxable flag.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForSalaryDetail
{
    public int SdId { get; set; }
    public int SmId { get; set; }
    public int OfficeId { get; set; }
    public int StaffId { get; set; }
    public int AccountId { get; set; }
    public string Head { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public int ContraId { get; set; }
    public string AccountName { get; set; }
    public decimal Amount { get; set; }
    public decimal DeductAmount { get; set; }
    public bool IsTaxable { get; set; }

}
