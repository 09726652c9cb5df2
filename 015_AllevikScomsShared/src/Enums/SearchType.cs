/*
 * Text match rules: StartsWith (0), Contains, EndsWith and Equals (3).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum SearchType
    {
        StartsWith,
        Contains,
        EndsWith,
        Equals
    }
}
