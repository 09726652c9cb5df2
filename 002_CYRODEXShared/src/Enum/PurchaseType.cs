/*
 * Purchase kinds 1 to 6, Cash to Posted; zero unnamed.
 */
namespace CYRODEX.Shared.Enum;

public enum PurchaseType
{
    Cash = 1,
    Credit = 2,
    Opening = 3,
    Online = 4,
    Return = 5,
    Posted = 6
}
