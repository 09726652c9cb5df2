/*
 * None is 1, not 0; Full, Partial and Half follow as 2 to 4.
 */
namespace CYRODEX.Shared.Enum;

public enum ScholarShips
{
    None=1,
    Full,
    Partial,
    Half
}
