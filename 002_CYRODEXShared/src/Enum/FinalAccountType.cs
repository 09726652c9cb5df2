/*
 * Final is 0, the default; Income to Liabilities run 1 to 4.
 */
namespace CYRODEX.Shared.Enum
{
    public enum FinalAccountType
    {
        Final = 0,
        Income = 1,
        Expenditure = 2,
        Assets = 3,
        Liabilities = 4
    }
}
