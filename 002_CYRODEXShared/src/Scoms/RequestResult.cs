/*
 * Result code enum whose only member, Success, has the value 0.
 */
namespace CYRODEX.Shared.Scoms;

public enum RequestResult
{
    Success
}
