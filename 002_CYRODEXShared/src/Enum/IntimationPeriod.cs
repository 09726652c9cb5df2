/*
 * None is 0; Annual (2) and Annually (3) are distinct values.
 */
namespace CYRODEX.Shared.Enum
{
    public enum IntimationPeriod
    {
        None = 0,
        Monthly = 1,
        Annual = 2,
        Annually = 3
    }
}
