/*
 * Four match modes; StartsWith, not Contains, is the zero default here.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum SearchType
    {
        StartsWith,
        Contains,
        EndsWith,
        Equals
    }
}
