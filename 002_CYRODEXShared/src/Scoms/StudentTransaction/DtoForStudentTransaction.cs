namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentTransaction
{
    public decimal Balance { get; set; }
}
