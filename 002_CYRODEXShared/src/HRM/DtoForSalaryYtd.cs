/*
 * Holds one account's debit and credit amounts for a salary record and a YearMonth, with a
 * TillYear amount alongside, all as decimals.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForSalaryYtd
{
    public int SmId { get; set; }
    public decimal DrAmount { get; set; }
    public decimal TillYear { get; set; }
    public decimal CrAmount { get; set; }
    public int OfficeId { get; set; }
    public string Heading { get; set; }
    public string AccountName { get; set; }
    public string YearMonth { get; set; }
}
