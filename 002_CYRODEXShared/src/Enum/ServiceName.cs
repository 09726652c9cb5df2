/*
 * Two service identifiers, numbered 1 and 2; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ServiceName
    {
        NEAPESERP = 1,
        Scoms = 2
    }
}
