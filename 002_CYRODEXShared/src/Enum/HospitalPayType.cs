/*
 * Payment terms: Credit as 1, Cash as 2; zero has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum HospitalPayType
    {
        Credit = 1,
        Cash = 2
    }
}
