/*
 * Pairs a request id, kept as a string, with one int student id.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBulkInvoiceReProcess
{
    public string RequestId { get; set; }
    public int StudentId { get; set; }
}
