/*
 * Names two account kinds, Saving = 1 and Current = 2, so the default value 0 matches neither.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AccountTypes
    {
        Saving = 1,
        Current = 2
    }
}
