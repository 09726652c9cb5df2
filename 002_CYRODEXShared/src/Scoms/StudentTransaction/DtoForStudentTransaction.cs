/*
 * A balance, remarks and a list of DtoForStudentTransactions entries that stays null until
 * assigned.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentTransaction
{
    public decimal Balance { get; set; }
    public List<CYRODEX.Shared.Scoms.DtoForStudentTransactions> Transactions { get; set; }
    public string Remarks { get; set; }
}
