/*
 * NA is 0, the default; the other members run 1 to 5.
 */
namespace CYRODEX.Shared.Enum
{
    public enum DisableTypes
    {
        NA = 0,
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        No = 5
    }
}
