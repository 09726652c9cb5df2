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
}
