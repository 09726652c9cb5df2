namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentTransaction
{
    public decimal Balance { get; set; }
    public string Transactions { get; set; }
    public string Remarks { get; set; }
}
