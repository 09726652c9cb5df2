/*
 * Adds an invoice status and a master id to the student summary for invoice processing.
 */
using CYRODEX.Shared.Enum;
namespace CYRODEX.Shared.Scoms;
public class DtoForStudentInfoInvoiceProcessing : DtoForStudentInfo
{
    public RequestStatus InvoiceStatus { get; set; }
    public int MasterId { get; set; }
}
