/*
 * Renewal cycles: Monthly 1, HalfYearly 2, Yearly 3; the numbers differ from PayTypes.
 */
namespace CYRODEX.Shared.Enum;

public enum Renewal
{
    Monthly = 1,
    HalfYearly = 2,
    Yearly = 3
}
