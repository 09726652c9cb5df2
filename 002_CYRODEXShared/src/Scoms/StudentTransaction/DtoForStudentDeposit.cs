/*
 * One deposit entry for a student: debit and credit amounts, notes, a DateTime transaction date,
 * and CreatedBy and UpdatedBy as text.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentDeposit
{
    public int Id { get; set; }
    public decimal DrAmount { get; set; }
    public decimal CrAmount { get; set; }
    public string Notes { get; set; }
    public System.DateTime TransactionDate { get; set; }
    public string CreatedBy { get; set; }
    public string UpdatedBy { get; set; }
    public int StudentId { get; set; }
}
