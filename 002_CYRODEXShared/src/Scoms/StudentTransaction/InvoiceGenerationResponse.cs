/*
 * Outcome of invoice generation: a success flag, a message and a DtoForIntimationInfo payload.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class InvoiceGenerationResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public CYRODEX.Shared.Scoms.DtoForIntimationInfo IntimationInfo { get; set; }
}
