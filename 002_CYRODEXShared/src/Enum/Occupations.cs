/*
 * Occupations with None as 0, then Farmer 1 and Professor 2.
 */
namespace CYRODEX.Shared.Enum
{
    public enum Occupations
    {
        None = 0,
        Farmer = 1,
        Professor = 2
    }

}
