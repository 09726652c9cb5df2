/*
 * Minimal reply shape: a success flag and a message.
 */
namespace CYRODEX.Shared.ScomsInventory;

public class ApiResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
}
