namespace CYRODEX.Shared.Scoms;

public class DtoForBulkInvoiceReProcess
{
    public int RequestId { get; set; }
    public int StudentId { get; set; }
}
