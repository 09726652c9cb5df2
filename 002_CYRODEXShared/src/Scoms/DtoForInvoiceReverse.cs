namespace CYRODEX.Shared.Scoms;

public class DtoForInvoiceReverse
{
}
