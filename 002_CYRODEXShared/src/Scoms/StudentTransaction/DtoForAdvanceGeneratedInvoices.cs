namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForAdvanceGeneratedInvoices
{
}
