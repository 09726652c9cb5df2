/*
 * Three business kinds, 1 to 3; the default zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum BusinessTypes
    {
        Entity = 1,
        Corporation = 2,
        Personal = 3
    }
}
