/*
 * Two currencies, NPR as 1 and Dollar as 2; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum CurrencyTypes
    {
        NPR = 1,
        Dollar = 2
    }
}
