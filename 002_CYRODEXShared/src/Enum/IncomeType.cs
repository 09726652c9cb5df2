/*
 * Income sources with None as 0 and Other as 6.
 */
namespace CYRODEX.Shared.Enum
{
    public enum IncomeType
    {
        None = 0,
        Regular = 1,
        Bus = 2,
        Fine = 3,
        Hostel = 4,
        Inventory = 5,
        Other = 6
    }
}
