/*
 * Marital states numbered 1 to 5, Single to Widowed; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum  MaritalStatusType
    {       
        Single = 1,
        Married = 2,

        Separated = 3,

        Divorced = 4,

        Widowed = 5,
    }
}
