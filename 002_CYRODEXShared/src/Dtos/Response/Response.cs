namespace CYRODEX.Shared.Dtos.Response;

/// <summary>
/// Outcome of a write call to the API: whether it succeeded, its message and the id it created.
/// </summary>
public class Response
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public int Id { get; set; }
    public string MediaUrl { get; set; }
    public ResponseValues? Values { get; set; }
    public int InvoiceId { get; set; }
    public int ReceiptId { get; set; }
    public CYRODEX.Shared.Scoms.DtoForIntimationInfo? IntimationInfo { get; set; }
}
