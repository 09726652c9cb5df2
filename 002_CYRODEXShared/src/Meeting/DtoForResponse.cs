/*
 * Reports whether an operation succeeded, with a message, an id and a media url.
 */
namespace CYRODEX.Shared.Meeting;

public class DtoForResponse
{
    public bool IsSuccess { get; set; }
    public string MediaUrl { get; set; }
    public string Message { get; set; }
    public int Id { get; set; }
}
